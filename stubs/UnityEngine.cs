// Stand-in for the Unity engine (not Unity itself): objects, transforms, the frame loop, physics
// and the few engine services that src/ calls. Engine is the stand-in's own driver: the example
// calls Engine.Frame where Unity would run its player loop.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class SerializeField : Attribute { }
    public class HideInInspector : Attribute { }
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public class RequireComponent : Attribute { public RequireComponent(Type type) { } }

    public class Object
    {
        public string name;
        internal bool destroyed;
        internal virtual bool Dead => destroyed;

        public static bool operator ==(Object a, Object b) =>
            a is null ? b is null || b.Dead : b is null ? a.Dead : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);

        /// <summary>
        /// Destruction happens at once here, OnDestroy included, so the object compares equal to
        /// null straight away. Unity waits until the end of the current frame's update loop.
        /// </summary>
        public static void Destroy(Object o) {
            if (o.destroyed) return;
            o.destroyed = true;
            if (o is MonoBehaviour b && b.awoken) b.Call("OnDestroy");
            if (o is not GameObject g) return;
            foreach (Component c in g.components) Destroy(c);
            foreach (Transform c in g.transform.children) Destroy(c.gameObject);
        }

        public static T[] FindObjectsOfType<T>() =>
            Engine.objects.Where(g => !g.Dead && g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();

        /// <summary>
        /// Copies the whole hierarchy; references to objects inside it point at the copies, arrays
        /// are copied, and the copies wake at once.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = Copy(original, null, map);
            foreach (Component c in map.Values.OfType<Component>()) {
                for (Type t = c.GetType(); t != typeof(Object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                        object v = f.GetValue(c);
                        if (v is Array a) {
                            a = (Array)a.Clone();
                            for (int i = 0; i < a.Length; i++)
                                if (a.GetValue(i) is object e && map.TryGetValue(e, out object r)) a.SetValue(r, i);
                            f.SetValue(c, a);
                        } else if (v is Object && map.TryGetValue(v, out object r)) f.SetValue(c, r);
                    }
            }
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            foreach (MonoBehaviour b in map.Values.OfType<MonoBehaviour>()) if (b.gameObject.activeInHierarchy) b.Wake();
            return copy;
        }
        public static GameObject Instantiate(GameObject original) =>
            Instantiate(original, original.transform.position, original.transform.rotation);

        static GameObject Copy(GameObject g, Transform parent, Dictionary<object, object> map) {
            // Every copied object gets the (Clone) suffix here; Unity adds it only to the root.
            var copy = new GameObject(g.name + "(Clone)", parent) { layer = g.layer, activeSelf = g.activeSelf };
            map[g] = copy;
            map[g.transform] = copy.transform;
            copy.transform.localPosition = g.transform.localPosition;
            copy.transform.localRotation = g.transform.localRotation;
            copy.transform.localScale = g.transform.localScale;
            foreach (Component c in g.components) {
                // MemberwiseClone keeps every field, serialized or not, and shares plain class
                // objects and lists with the original. Unity copies only serialized fields and
                // gives each copy its own.
                var cc = (Component)c.MemberwiseClone();
                cc.gameObject = copy;
                copy.components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in g.transform.children) Copy(child.gameObject, copy.transform, map);
            return copy;
        }
    }

    public class GameObject : Object
    {
        public int layer;
        public bool activeSelf = true;
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();
        /// <summary>Scene objects are live; a prefab (see Engine.Prefab) is not.</summary>
        internal bool live = true;

        /// <summary>
        /// Unity's second constructor parameter lists component types; a parent cannot be passed
        /// there.
        /// </summary>
        public GameObject(string name, Transform parent = null) {
            this.name = name;
            transform = new Transform { gameObject = this };
            if (parent is not null) { transform.parent = parent; parent.children.Add(transform); live = parent.gameObject.live; }
            Engine.objects.Add(this);
        }

        /// <summary>
        /// A prefab counts as dead here, so it compares equal to null and FindObjectsOfType skips
        /// it. A Unity prefab asset is not null.
        /// </summary>
        internal override bool Dead => destroyed || !live;
        public bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
        /// <summary>
        /// This only sets the flag. Unity also runs OnEnable or OnDisable at once, and Awake on
        /// first activation.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new() {
            // Awake waits for the next Engine.Frame here; Unity calls it inside AddComponent on an
            // active object.
            var c = new T { gameObject = this };
            components.Add(c);
            return c;
        }
        public T GetComponent<T>() => components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault();
        public T GetComponentInChildren<T>() {
            if (!activeInHierarchy) return default;
            T found = GetComponent<T>();
            foreach (Transform c in transform.children) if (found == null) found = c.gameObject.GetComponentInChildren<T>();
            return found;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        internal override bool Dead => destroyed || gameObject.Dead;
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T GetComponentInParent<T>() {
            for (Transform t = transform; t is not null; t = t.parent)
                if (t.gameObject.GetComponent<T>() is T found) return found;
            return default;
        }
    }

    public class Transform : Component
    {
        public Transform parent;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Vector3 lossyScale => parent is null ? localScale : Vector3.Scale(parent.lossyScale, localScale);
        public Quaternion rotation {
            get => parent is null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent is null ? value : Quaternion.Inverse(parent.rotation) * value;
        }
        public Vector3 position {
            get => parent is null ? localPosition : parent.position + parent.rotation * Vector3.Scale(parent.lossyScale, localPosition);
            set => localPosition = parent is null ? value : parent.InverseTransformVector(value - parent.position);
        }
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 InverseTransformVector(Vector3 v) {
            Vector3 local = Quaternion.Inverse(rotation) * v, s = lossyScale;
            return new Vector3(local.x / s.x, local.y / s.y, local.z / s.z);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        internal void Call(string message) =>
            GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
        internal void Wake() { if (!awoken) { awoken = true; Call("Awake"); } }

        public void Invoke(string methodName, float time) => Engine.invokes.Add((this, methodName, Time.time + time));
    }

    public class Camera : Behaviour { public float fieldOfView = 60; }
    public class AudioListener : Behaviour { }

    public enum CursorLockMode { None, Locked, Confined }
    public static class Cursor { public static CursorLockMode lockState; }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    public static class Time
    {
        public static float deltaTime, time, fixedDeltaTime = 0.02f;
    }

    /// <summary>The stand-in's player loop: what Unity does each frame, in Unity's order.</summary>
    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<(MonoBehaviour target, string method, float time)> invokes = new();
        static float fixedTime;

        /// <summary>Takes a hierarchy out of the scene, so that it only serves as a prefab.</summary>
        public static GameObject Prefab(GameObject root) {
            root.live = false;
            foreach (Transform c in root.transform.children) Prefab(c.gameObject);
            return root;
        }

        /// <summary>Unloads the scene.</summary>
        public static void Clear() {
            foreach (GameObject g in objects) Object.Destroy(g);
            objects.Clear();
            invokes.Clear();
        }

        static List<MonoBehaviour> Behaviours() => objects.Where(g => !g.Dead && g.activeInHierarchy)
            .SelectMany(g => g.components).OfType<MonoBehaviour>().Where(b => !b.destroyed).ToList();

        static void Each(string message) {
            foreach (MonoBehaviour b in Behaviours()) if (b.started && b.enabled && !b.Dead) b.Call(message);
        }

        public static void Frame(float deltaTime) {
            Time.time += deltaTime;
            Time.deltaTime = deltaTime;
            foreach (MonoBehaviour b in Behaviours()) b.Wake();
            foreach (MonoBehaviour b in Behaviours()) if (b.enabled && !b.started) { b.started = true; b.Call("Start"); }
            for (; fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f; fixedTime += Time.fixedDeltaTime) {
                // Time.time keeps the frame's value during FixedUpdate here; Unity reports the
                // fixed time there.
                Time.deltaTime = Time.fixedDeltaTime;
                Each("FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
            }
            Time.deltaTime = deltaTime;
            Each("Update");
            foreach (var due in invokes.Where(i => i.time <= Time.time).ToList()) {
                invokes.Remove(due);
                if (!due.target.Dead) due.target.Call(due.method);
            }
            Each("LateUpdate");
            objects.RemoveAll(g => g.destroyed);
        }
    }
}
