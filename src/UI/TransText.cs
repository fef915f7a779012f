/*
 * A text built from a template with {name} holes. AddParam binds a hole to a value getter, and
 * ForceUpdate fills every hole with its current value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TransText : Text
{
    [SerializeField]
    string template;

    Dictionary<string, Func<object>> parameters = new Dictionary<string, Func<object>>();

    public void AddParam(string name, Func<object> getter)
    {
        parameters[name] = getter;
    }

    public void ForceUpdate()
    {
        string result = template;
        foreach (var parameter in parameters)
        {
            result = result.Replace("{" + parameter.Key + "}", parameter.Value().ToString());
        }

        text = result;
    }
}
