/*
 * Base for scene components reached through a static instance. The instance is set when the
 * component wakes, and Initialize then runs.
 */
using Sirenix.OdinInspector;

public class AdvStaticComponent<T> : SerializedMonoBehaviour where T : AdvStaticComponent<T>
{
    public static T instance { get; private set; }

    void Awake()
    {
        instance = (T)this;
        Initialize();
    }

    protected virtual void Initialize()
    {
    }
}
