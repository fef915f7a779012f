/*
 * Stand-in for Odin Inspector (Sirenix.OdinInspector), which no registry serves: its editor
 * attributes, inert here, and its serialized base classes as plain bases.
 */
using System;
using UnityEngine;

namespace Sirenix.OdinInspector
{
    public class SerializedMonoBehaviour : MonoBehaviour
    {
    }

    /// <summary>
    /// Adds nothing here, while Odin's class serializes fields that Unity's own serializer skips,
    /// such as dictionaries.
    /// </summary>
    public class SerializedScriptableObject : ScriptableObject
    {
    }

    public enum ObjectFieldAlignment { Left, Center, Right }

    public enum DictionaryDisplayOptions { OneLine, Foldout, CollapsedFoldout, ExpandedFoldout }

    public class TabGroupAttribute : Attribute
    {
        public TabGroupAttribute(string tab) { }
    }

    public class TableMatrixAttribute : Attribute
    {
        public bool SquareCells { get; set; }
    }

    public class PreviewFieldAttribute : Attribute
    {
        public PreviewFieldAttribute(float height, ObjectFieldAlignment alignment) { }
    }

    public class OnValueChangedAttribute : Attribute
    {
        public OnValueChangedAttribute(string action) { }
    }

    public class ButtonAttribute : Attribute
    {
    }

    public class ShowIfAttribute : Attribute
    {
        public ShowIfAttribute(string condition, object optionalValue, bool animate = true) { }
    }

    public class EnumToggleButtonsAttribute : Attribute
    {
    }

    public class DictionaryDrawerSettings : Attribute
    {
        public DictionaryDisplayOptions DisplayMode { get; set; }
    }

    public class FolderPathAttribute : Attribute
    {
        public string ParentFolder { get; set; }
    }

    public class TableListAttribute : Attribute
    {
    }
}
