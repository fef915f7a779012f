/*
 * A bar that fills to value / maxValue.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProgressBar : MonoBehaviour
{
    [SerializeField]
    Image fill;

    public int maxValue;

    int _value;

    public int value
    {
        get
        {
            return _value;
        }
        set
        {
            _value = value;
            // The cast to float keeps the division from truncating: value 3 with maxValue 4 fills
            // 0.75, not 0.
            fill.fillAmount = (float)value / maxValue;
        }
    }
}
