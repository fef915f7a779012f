/*
 * Stand-in for the Unity engine's scripting API (UnityEngine), which no registry serves: objects,
 * components, the transform hierarchy, values, time, logging, prefs, Resources and the attributes
 * the game uses. Only the members the game calls are here. Positions ignore rotation and scale.
 * Engine.cs holds the runtime behind these members.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's Object, this class does not overload ==, so a destroyed object still compares
    /// unequal to null and null checks only catch real null references.
    /// </summary>
    public class Object
    {
        string _name = "";

        public virtual string name { get { return _name; } set { _name = value; } }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Engine.Clone(original, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Engine.Clone(original, parent, null);
        }

        /// <summary>
        /// The rotation argument is ignored here; Unity applies it to the copy.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Engine.Clone(original, null, position);
        }

        /// <summary>
        /// Takes effect at the end of the frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            Engine.destroyQueue.Add(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            (target as GameObject ?? (target as Component).gameObject).persistent = true;
        }

    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isAsset, persistent, destroyed;

        public string tag = "Untagged";
        public bool activeSelf { get; internal set; } = true;
        public Transform transform { get; }

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, true)
        {
        }

        internal GameObject(string name, bool register)
        {
            this.name = name;
            isAsset = Engine.assetMode;
            transform = new Transform();
            Attach(transform);
            if (register && !isAsset) {
                Engine.roots.Add(this);
            }
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            activeSelf = value;
            Engine.Sync(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true)) {
                if (GetComponent(require.type) == null) {
                    AddComponent(require.type);
                }
            }
            var component = (Component)Activator.CreateInstance(type, true);
            Attach(component);
            Engine.Sync(this);
            return component;
        }

        internal void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
        }

        public Component GetComponent(Type type)
        {
            return components.FirstOrDefault(type.IsInstanceOfType);
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T GetComponentInChildren<T>()
        {
            // Inactive objects are searched too, unlike Unity, whose GetComponentInChildren
            // returns a component only from an active GameObject unless includeInactive is set.
            T found = GetComponent<T>();
            foreach (var child in transform.children) {
                if (found != null) break;
                found = child.gameObject.GetComponentInChildren<T>();
            }
            return found;
        }

        public T GetComponentInParent<T>()
        {
            T found = GetComponent<T>();
            return found != null || transform.parent == null ? found : transform.parent.gameObject.GetComponentInParent<T>();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public string tag => gameObject.tag;

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
        public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, onEnabled, started;
        internal bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set { _enabled = value; Engine.Sync(gameObject); }
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = this, routine = routine };
            Engine.coroutines.Add(coroutine);
            Engine.MoveNext(coroutine);
            return coroutine;
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal int frame;
        internal float until;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class WaitForSecondsRealtime
    {
        internal readonly float seconds;

        public WaitForSecondsRealtime(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class WaitForEndOfFrame
    {
    }

    public class AsyncOperation
    {
        internal string scene;
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
    }

    public class Transform : Component
    {
        internal Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();

        /// <summary>
        /// A public field here, so a single axis such as localPosition.x can be assigned in place;
        /// in Unity localPosition is a property that returns a copy, and that assignment does not
        /// compile.
        /// </summary>
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        public Transform parent => _parent;
        public int childCount => children.Count;

        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.position + localPosition; }
            set { localPosition = parent == null ? value : value - parent.position; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 world = position;
            if (_parent != null) {
                _parent.children.Remove(this);
            }
            Engine.roots.Remove(gameObject);
            _parent = parent;
            if (parent != null) {
                parent.children.Add(this);
            }
            else if (!gameObject.isAsset) {
                Engine.roots.Add(gameObject);
            }
            if (worldPositionStays) {
                position = world;
            }
            Engine.Sync(gameObject);
        }

        public void SetAsFirstSibling()
        {
            if (parent == null) {
                Engine.roots.Remove(gameObject);
                Engine.roots.Insert(0, gameObject);
                return;
            }
            parent.children.Remove(this);
            parent.children.Insert(0, this);
        }

        public int GetSiblingIndex()
        {
            return parent == null ? Engine.roots.IndexOf(gameObject) : parent.children.IndexOf(this);
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)Activator.CreateInstance(typeof(T), true);
        }
    }

    /// <summary>
    /// Blank art: only a name.
    /// </summary>
    public class Sprite : Object
    {
        /// <summary>
        /// Unity's Sprite has no public constructor; sprites come from imported assets or
        /// Sprite.Create.
        /// </summary>
        public Sprite(string name)
        {
            this.name = name;
        }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name)
        {
            this.name = name;
        }
    }

    /// <summary>
    /// No audio device here: playing prints the clip.
    /// </summary>
    public class AudioSource : MonoBehaviour
    {
        public void PlayOneShot(AudioClip clip)
        {
            Console.WriteLine($"[audio] {clip.name}");
        }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public bool flipX;
        public string sortingLayerName = "Default";
        public int sortingOrder;
        public bool enabled = true;
    }

    public class Collider2D : Component
    {
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z = 0)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 right => new Vector3(1, 0, 0);

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float f) { return new Vector3(a.x * f, a.y * f, a.z * f); }

        public override string ToString()
        {
            return FormattableString.Invariant($"({x:F2}, {y:F2}, {z:F2})");
        }
    }

    public struct Quaternion
    {
        /// <summary>
        /// A blank struct here, while Unity's identity is the rotation (0, 0, 0, 1); no rotation is
        /// applied anywhere in these classes.
        /// </summary>
        public static Quaternion identity => new Quaternion();
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white => new Color(1, 1, 1);
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float timeScale = 1;
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("[error] " + message);
        }
    }

    /// <summary>
    /// Kept in memory for the run.
    /// </summary>
    public static class PlayerPrefs
    {
        /// <summary>
        /// Nothing is written to disk, so values are gone when the process ends, while Unity's
        /// PlayerPrefs persist between runs.
        /// </summary>
        static readonly Dictionary<string, int> ints = new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue = 0)
        {
            return ints.TryGetValue(key, out int value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            ints[key] = value;
        }
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        /// <summary>
        /// The upper bound is excluded.
        /// </summary>
        public static int Range(int min, int max)
        {
            return random.Next(min, max);
        }
    }

    public static class Resources
    {
        /// <summary>
        /// Looks the path up in the assets the start registered; a prefab asked for by one of its
        /// components gives that component. Null when the path is unknown.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            Engine.assets.TryGetValue(path, out Object asset);
            return asset as T ?? (asset as GameObject)?.GetComponent<T>();
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type type;

        public RequireComponent(Type type)
        {
            this.type = type;
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
    }
}

namespace UnityEngine.Serialization
{
    public class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName)
        {
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        /// <summary>
        /// The scene is switched at the start of the next frame.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            Engine.pendingScene = sceneName;
        }

        /// <summary>
        /// Progress rises over a few frames; the scene switches when it is done.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var operation = new AsyncOperation { scene = sceneName };
            Engine.loads.Add(operation);
            return operation;
        }

        public static Scene GetActiveScene()
        {
            return new Scene { name = Engine.activeScene };
        }
    }
}
