/*
 * Extension methods shared by the game: random pick, ForEach, rich-text colour, text fade and int
 * text. ParseEnum lives in the Extension namespace.
 */
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public static class Extensions
{
    public static T Random<T>(this T[] array)
    {
        return array[UnityEngine.Random.Range(0, array.Length)];
    }

    public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
    {
        foreach (var item in items)
        {
            action(item);
        }
    }

    /// <summary>
    /// Wraps the string in a rich-text colour tag; "Stage".Fill("White") gives
    /// "&lt;color=White&gt;Stage&lt;/color&gt;".
    /// </summary>
    public static string Fill(this string text, string color)
    {
        return $"<color={color}>{text}</color>";
    }

    public static void Fade(this Text text, float alpha)
    {
        var color = text.color;
        color.a = alpha;
        text.color = color;
    }

    public static void SetInt(this Text text, int value)
    {
        text.text = value.ToString();
    }
}

namespace Extension
{
    public static class StringExtensions
    {
        /// <summary>
        /// Case is ignored; an unknown name throws.
        /// </summary>
        public static T ParseEnum<T>(this string text) where T : struct
        {
            return Enum.Parse<T>(text, true);
        }
    }
}
