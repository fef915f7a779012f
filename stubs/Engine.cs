/*
 * Stand-in for the Unity engine's runtime, which no registry serves: the asset registry behind
 * Resources, scenes supplied by name, the engine's deserialization of [SerializeField] fields,
 * engine messages delivered by reflection, Instantiate's deep copy and the frame loop. The start
 * (example/) and the tests drive it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public static class Engine
    {
        const BindingFlags FIELDS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static bool assetMode, building;
        internal static string activeScene = "";
        internal static string pendingScene;
        static int frame;

        /// <summary>
        /// Objects made inside build are assets (prefabs): outside every scene, never woken.
        /// </summary>
        public static void Assets(Action build)
        {
            assetMode = true;
            try { build(); } finally { assetMode = false; }
        }

        public static void AddAsset(string path, Object asset)
        {
            assets[path] = asset;
        }

        /// <summary>
        /// Stands in for a scene file: build makes the scene's objects when it loads.
        /// </summary>
        public static void AddScene(string name, Action build)
        {
            scenes[name] = build;
        }

        /// <summary>
        /// Fills fields by name, as the engine does when it deserializes a scene or an asset.
        /// </summary>
        public static T Set<T>(T target, params (string name, object value)[] values)
        {
            foreach (var (name, value) in values) {
                FieldInfo field = null;
                for (var type = target.GetType(); field == null; type = type.BaseType) {
                    field = type.GetField(name, FIELDS);
                }
                field.SetValue(target, value);
            }
            return target;
        }

        /// <summary>
        /// Delivers a message (trigger, visibility, an inspector button) to every script on the object.
        /// </summary>
        public static void Send(GameObject target, string message, params object[] args)
        {
            foreach (var behaviour in target.components.OfType<MonoBehaviour>().ToList()) {
                Call(behaviour, message, args);
            }
        }

        static void Call(MonoBehaviour behaviour, string message, params object[] args)
        {
            for (var type = behaviour.GetType(); type != typeof(MonoBehaviour); type = type.BaseType) {
                MethodInfo method = type.GetMethod(message, FIELDS);
                if (method == null) continue;
                try {
                    method.Invoke(behaviour, args);
                }
                catch (TargetInvocationException e) {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
                return;
            }
        }

        /// <summary>
        /// Brings every script under the object in line with its state: Awake once, OnEnable and
        /// OnDisable as it becomes active or inactive in the hierarchy.
        /// </summary>
        internal static void Sync(GameObject go)
        {
            if (go.isAsset || building || go.destroyed) return;
            foreach (var behaviour in go.components.OfType<MonoBehaviour>().ToList()) {
                if (go.activeInHierarchy && !behaviour.awoken) {
                    behaviour.awoken = true;
                    Call(behaviour, "Awake");
                }
                bool live = go.activeInHierarchy && behaviour.enabled && !go.destroyed;
                if (live != behaviour.onEnabled && behaviour.awoken) {
                    behaviour.onEnabled = live;
                    Call(behaviour, live ? "OnEnable" : "OnDisable");
                }
            }
            foreach (var child in go.transform.children.ToList()) {
                Sync(child.gameObject);
            }
        }

        /// <summary>
        /// Deep-copies the hierarchy: fields the engine serializes are copied, references into the
        /// copied hierarchy point at the copies, collections are copied and delegates left out.
        /// </summary>
        internal static T Clone<T>(T original, Transform parent, Vector3? position) where T : Object
        {
            var source = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CopyTree(source, map);
            foreach (var pair in map.ToList()) {
                if (pair.Key is Component component && !(component is Transform)) {
                    CopyFields(pair.Key, pair.Value, typeof(Component), map);
                }
            }
            copy.name = source.name + "(Clone)";
            if (!copy.isAsset) {
                roots.Add(copy);
            }
            if (parent != null) {
                copy.transform.SetParent(parent, false);
            }
            if (position.HasValue) {
                copy.transform.position = position.Value;
            }
            Sync(copy);
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name, false) { tag = source.tag, activeSelf = source.activeSelf };
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localScale = source.transform.localScale;
            foreach (var component in source.components.Where(c => !(c is Transform))) {
                var clone = (Component)Activator.CreateInstance(component.GetType(), true);
                if (component is MonoBehaviour behaviour) {
                    ((MonoBehaviour)clone)._enabled = behaviour._enabled;
                }
                copy.Attach(clone);
                map[component] = clone;
            }
            foreach (var child in source.transform.children) {
                var childCopy = CopyTree(child.gameObject, map);
                childCopy.transform._parent = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            return copy;
        }

        static void CopyFields(object from, object to, Type stop, Dictionary<object, object> map)
        {
            for (var type = from.GetType(); type != stop && type != typeof(MonoBehaviour); type = type.BaseType) {
                foreach (var field in type.GetFields(FIELDS)) {
                    if (field.IsInitOnly || field.IsNotSerialized || !(field.IsPublic || field.IsDefined(typeof(SerializeField)))) continue;
                    field.SetValue(to, CopyValue(field.GetValue(from), map));
                }
            }
        }

        static object CopyValue(object value, Dictionary<object, object> map)
        {
            if (value == null || value is Delegate) return null;
            if (map.TryGetValue(value, out object mapped)) return mapped;
            Type type = value.GetType();
            if (value is Object || value is string || type.IsValueType) return value;
            if (value is Array array) {
                int[] lengths = Enumerable.Range(0, array.Rank).Select(array.GetLength).ToArray();
                var copy = Array.CreateInstance(type.GetElementType(), lengths);
                var index = new int[array.Rank];
                for (int i = 0; i < array.Length; i++) {
                    for (int d = array.Rank - 1, rest = i; d >= 0; rest /= lengths[d], d--) {
                        index[d] = rest % lengths[d];
                    }
                    copy.SetValue(CopyValue(array.GetValue(index), map), index);
                }
                return copy;
            }
            if (value is IDictionary dictionary) {
                var copy = (IDictionary)Activator.CreateInstance(type);
                foreach (DictionaryEntry entry in dictionary) {
                    copy.Add(CopyValue(entry.Key, map), CopyValue(entry.Value, map));
                }
                return copy;
            }
            if (value is IList list) {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var item in list) {
                    copy.Add(CopyValue(item, map));
                }
                return copy;
            }
            if (type.IsSerializable) {
                var copy = Activator.CreateInstance(type, true);
                CopyFields(value, copy, typeof(object), map);
                return copy;
            }
            return value;
        }

        /// <summary>
        /// Steps frames: time advances (scaled and unscaled), a pending scene loads, Start and
        /// Update run, coroutines resume, tweens advance, async loads progress, and objects
        /// destroyed during the frame go.
        /// </summary>
        public static void Step(int frames = 1, float deltaTime = 0.1f)
        {
            for (int f = 0; f < frames; f++) {
                frame++;
                // Every frame advances by the same deltaTime, 0.1 seconds unless another is given;
                // in Unity the frame time follows the real clock.
                Time.unscaledDeltaTime = deltaTime;
                Time.unscaledTime += deltaTime;
                Time.deltaTime = deltaTime * Time.timeScale;
                Time.time += Time.deltaTime;

                if (pendingScene != null) {
                    string scene = pendingScene;
                    pendingScene = null;
                    Load(scene);
                }

                var behaviours = new List<MonoBehaviour>();
                roots.ToList().ForEach(root => Collect(root, behaviours));
                foreach (var behaviour in behaviours.Where(b => b.onEnabled && !b.started)) {
                    behaviour.started = true;
                    Call(behaviour, "Start");
                }
                foreach (var behaviour in behaviours.Where(b => b.onEnabled)) {
                    Call(behaviour, "Update");
                }

                foreach (var coroutine in coroutines.ToList()) {
                    // A coroutine ends here when its script is disabled as well as when its object
                    // goes inactive; Unity stops coroutines when the object is deactivated or
                    // destroyed, but not when only the script's enabled flag is turned off.
                    if (!coroutine.owner.onEnabled) {
                        coroutines.Remove(coroutine);
                    }
                    else if (coroutine.until <= (coroutine.routine.Current is WaitForSecondsRealtime ? Time.unscaledTime : Time.time) && coroutine.frame < frame && (!(coroutine.routine.Current is AsyncOperation load) || load.isDone)) {
                        MoveNext(coroutine);
                    }
                }

                DG.Tweening.DOTween.Step(Time.deltaTime, deltaTime);

                foreach (var load in loads.ToList()) {
                    if (load.progress >= 0.9f) {
                        loads.Remove(load);
                        Load(load.scene);
                        load.progress = 1;
                        load.isDone = true;
                    }
                    else {
                        // Progress rises a fixed 0.3 a frame and the scene loads one frame after
                        // it reaches 0.9, so a load asked for before a Step finishes on the fourth
                        // Step (0.3, 0.6, 0.9, then load); Unity's pace follows the real loading,
                        // and it can hold at 0.9 through allowSceneActivation, which has no
                        // counterpart here.
                        load.progress = Math.Min(0.9f, load.progress + 0.3f);
                    }
                }

                foreach (var obj in destroyQueue.ToList()) {
                    DestroyNow(obj);
                }
                destroyQueue.Clear();
            }
        }

        static void Collect(GameObject go, List<MonoBehaviour> behaviours)
        {
            behaviours.AddRange(go.components.OfType<MonoBehaviour>());
            go.transform.children.ToList().ForEach(child => Collect(child.gameObject, behaviours));
        }

        /// <summary>
        /// Runs the coroutine to its next yield and notes what it waits for.
        /// </summary>
        internal static void MoveNext(Coroutine coroutine)
        {
            if (!coroutine.routine.MoveNext()) {
                coroutines.Remove(coroutine);
                return;
            }
            object wait = coroutine.routine.Current;
            coroutine.frame = wait is WaitForEndOfFrame ? 0 : frame;
            coroutine.until = wait is WaitForSeconds seconds ? Time.time + seconds.seconds
                : wait is WaitForSecondsRealtime realtime ? Time.unscaledTime + realtime.seconds : 0;
        }

        static void Load(string scene)
        {
            foreach (var root in roots.Where(r => !r.persistent).ToList()) {
                DestroyNow(root);
            }
            activeScene = scene;
            int first = roots.Count;
            building = true;
            try { scenes[scene](); } finally { building = false; }
            foreach (var root in roots.Skip(first).ToList()) {
                Sync(root);
            }
        }

        static void DestroyNow(Object obj)
        {
            var go = obj as GameObject;
            if (go == null) {
                var component = (Component)obj;
                component.gameObject.components.Remove(component);
                Dispose(component);
                return;
            }
            if (go.destroyed) return;
            go.destroyed = true;
            go.components.OfType<MonoBehaviour>().ToList().ForEach(Dispose);
            go.transform.children.ToList().ForEach(child => DestroyNow(child.gameObject));
            go.transform._parent?.children.Remove(go.transform);
            roots.Remove(go);
        }

        static void Dispose(Component component)
        {
            if (!(component is MonoBehaviour behaviour)) return;
            if (behaviour.onEnabled) {
                behaviour.onEnabled = false;
                Call(behaviour, "OnDisable");
            }
            if (behaviour.awoken) {
                Call(behaviour, "OnDestroy");
            }
        }
    }
}
