/*
 * A row of toggles that shows a count out of a maximum: Initialize lays out one toggle per unit
 * under this object, and SetValue lights the first ones.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ToggleGuageBar : MonoBehaviour
{
    [SerializeField]
    Toggle togglePrefab;

    List<Toggle> toggles = new List<Toggle>();

    public int value { get; private set; }

    public void Initialize(int max, int value)
    {
        toggles.ForEach(toggle => Destroy(toggle.gameObject));
        toggles.Clear();
        for (int i = 0; i < max; i++)
        {
            toggles.Add(Instantiate(togglePrefab, transform));
        }

        SetValue(value);
    }

    public void SetValue(int value)
    {
        this.value = value;
        for (int i = 0; i < toggles.Count; i++)
        {
            toggles[i].isOn = i < value;
        }
    }
}
