/*
 * Stand-in for Unity's UI package (UnityEngine.UI) and UnityEngine.Events, which no registry
 * serves: the fields and events the game's UI code uses. Nothing is drawn.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void Invoke()
        {
            foreach (var call in listeners.ToArray()) {
                call();
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text = "";
        public Color color { get; set; } = Color.white;
    }

    public class Image : MonoBehaviour
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class Button : MonoBehaviour
    {
        public bool interactable = true;
        public Events.UnityEvent onClick = new Events.UnityEvent();
    }

    public class Toggle : MonoBehaviour
    {
        public bool isOn;
        public bool interactable = true;
    }
}
