/*
 * An int that tells its listeners about each change. A new listener is called at once with the
 * current value, then on every change.
 */
using System;

[Serializable]
public class ObservableInt
{
    int _value;
    event Action<int> OnUpdate;

    public int value
    {
        get
        {
            return _value;
        }
        set
        {
            _value = value;
            OnUpdate?.Invoke(value);
        }
    }

    public static explicit operator int(ObservableInt observable)
    {
        return observable.value;
    }

    public void Minus(int amount)
    {
        value -= amount;
    }

    public void AddUpdateEvent(Action<int> action)
    {
        action.Invoke(value);
        OnUpdate += action;
    }

    public void RemoveUpdateEvent(Action<int> action)
    {
        OnUpdate -= action;
    }
}
