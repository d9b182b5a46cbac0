// Stand-in of Unity's core (UnityEngine): objects with Unity's null rules, the component hierarchy, the life
// cycle (Awake, OnEnable, Start, Update, coroutines) stepped frame by frame, prefabs built by factories.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        static readonly List<Object> doomed = new List<Object>();

        public virtual string name { get; set; }

        static bool Alive(Object o) => !(o is null) && !o.destroyed;
        public static implicit operator bool(Object o) => Alive(o);
        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (!Alive(a) && !Alive(b));
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => base.GetHashCode();

        public static Object Instantiate(Object original) => Clone(original, null, Quaternion.identity);
        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, Quaternion.identity);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Clone(original, position, rotation);

        // A prefab builds a fresh, inactive copy; it is placed, then activated, so its fields are set before Awake.
        static Object Clone(Object original, Vector3? position, Quaternion rotation)
        {
            // Only a GameObject can be cloned; unlike Unity, passing a component throws an
            // InvalidCastException here.
            GameObject prefab = (GameObject)original;
            GameObject copy = new GameObject(prefab.name + "(Clone)") { activeSelf = false };
            prefab.build(copy);
            // Without a position the copy keeps what build gives it, not the original's position
            // and rotation as in Unity.
            if (position != null)
            {
                copy.transform.position = position.Value;
                copy.transform.rotation = rotation;
            }
            copy.SetActive(true);
            return copy;
        }

        // As in Unity, the object goes at the end of the frame.
        public static void Destroy(Object obj) { if (obj) doomed.Add(obj); }

        internal static void DestroyDoomed()
        {
            foreach (Object o in doomed.ToArray())
            {
                if (o is GameObject g) g.DestroyNow();
                else if (o is Component c) { c.destroyed = true; c.gameObject.components.Remove(c); }
            }
            doomed.Clear();
        }

        public static T[] FindObjectsOfType<T>() => GameObject.scene.Where(g => g.activeInHierarchy)
            .SelectMany(g => g.components.OfType<T>()).ToArray();
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal Action<GameObject> build;
        internal readonly List<Component> components = new List<Component>();

        public Transform transform { get; private set; }
        public int layer;
        public bool activeSelf { get; internal set; } = true;
        public bool activeInHierarchy => activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            scene.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T { gameObject = this };
            if (c is Transform t)
            {
                // A RectTransform takes the Transform's place, as in Unity.
                components.Remove(transform);
                t.parent = transform.parent;
                transform.parent = null;
                transform = t;
            }
            components.Add(c);
            if (activeInHierarchy && c is Behaviour b) b.Activate();
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>()
        {
            List<T> found = new List<T>(components.OfType<T>());
            foreach (Transform child in transform.children)
                if (child.gameObject.activeSelf) found.AddRange(child.gameObject.GetComponentsInChildren<T>());
            return found.ToArray();
        }

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            activeSelf = value;
            if (was != activeInHierarchy) Propagate(value);
        }

        void Propagate(bool on)
        {
            foreach (Behaviour b in components.OfType<Behaviour>().ToArray())
            {
                if (on) b.Activate();
                else if (b.enabled) b.Call("OnDisable");
            }
            foreach (Transform child in transform.children.ToArray())
                if (child.gameObject.activeSelf) child.gameObject.Propagate(on);
        }

        internal void DestroyNow()
        {
            foreach (Transform child in transform.children.ToArray()) child.gameObject.DestroyNow();
            foreach (Behaviour b in components.OfType<Behaviour>().Where(b => !b.destroyed)) b.Destroying(activeInHierarchy);
            destroyed = true;
            foreach (Component c in components) c.destroyed = true;
            transform.parent = null;
            scene.Remove(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        // As in Unity, a destroyed component can no longer reach its object's components.
        public T GetComponent<T>() => destroyed ? throw new MissingReferenceException($"The {GetType().Name} has been destroyed") : gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
                if (t.GetComponent<T>() is T found) return found;
            return default;
        }
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    }

    // A child's world position is its parent's plus its local position; rotations are world rotations.
    public class Transform : Component
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion rotation = Quaternion.identity;

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }
        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }
        public Vector3 forward => rotation * Vector3.forward;
        public void LookAt(Transform target) => rotation = Quaternion.LookRotation(target.position - position);
    }

    public class Behaviour : Component
    {
        bool enabledSelf = true, awoken;
        internal bool started;
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        public bool enabled
        {
            get => enabledSelf;
            set
            {
                if (enabledSelf == value) return;
                enabledSelf = value;
                if (gameObject.activeInHierarchy) Call(value ? "OnEnable" : "OnDisable");
            }
        }
        public bool isActiveAndEnabled => enabledSelf && !destroyed && gameObject.activeInHierarchy;

        internal void Activate()
        {
            if (!awoken) { awoken = true; Call("Awake"); }
            if (enabledSelf) Call("OnEnable");
        }

        internal void Destroying(bool active)
        {
            if (active && enabledSelf) Call("OnDisable");
            if (awoken) Call("OnDestroy");
        }

        // Calls a message such as Update, private or inherited, as Unity does; an error is printed and play goes on.
        internal object Call(string message)
        {
            if (!messages.TryGetValue((GetType(), message), out MethodInfo method))
            {
                for (Type t = GetType(); method == null && t != typeof(Behaviour); t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                messages[(GetType(), message)] = method;
            }
            try { return method?.Invoke(this, null); }
            catch (TargetInvocationException e) { Console.Error.WriteLine($"{name}.{message}: {e.InnerException}"); return null; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = this, routine = routine };
            c.Advance();
            if (!c.done) Coroutine.running.Add(c);
            return c;
        }
        public void StopCoroutine(Coroutine routine) => routine.done = true;
    }

    public sealed class Coroutine
    {
        internal static readonly List<Coroutine> running = new List<Coroutine>();
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        int readyFrame;
        double wakeTime;
        Func<bool> until;

        internal void Advance()
        {
            try { done = !routine.MoveNext(); }
            catch (Exception e) { Console.Error.WriteLine($"{owner.name} coroutine: {e}"); done = true; }
            readyFrame = Time.frameCount + 1;
            // Only WaitForSeconds and WaitUntil are understood. Any other yield, a Coroutine
            // included, waits one frame, whereas Unity waits for a yielded coroutine to finish.
            wakeTime = routine.Current is WaitForSeconds w ? Time.now + w.seconds : 0;
            until = (routine.Current as WaitUntil)?.predicate;
        }

        // Resumes each coroutine whose wait is over, after Update, as Unity does.
        internal static void ResumeAll()
        {
            foreach (Coroutine c in running.ToArray())
            {
                if (c.done || !c.owner || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
                if (Time.frameCount >= c.readyFrame && Time.now >= c.wakeTime - 1e-6 && (c.until == null || c.until()))
                    c.Advance();
            }
            running.RemoveAll(c => c.done);
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitUntil
    {
        internal readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
    }

    public static class Time
    {
        internal static double now;
        /// <summary>
        /// Every frame lasts exactly 1/30 second here, unlike Unity, where deltaTime follows real
        /// frame time.
        /// </summary>
        public static float deltaTime => 1f / 30f;
        public static float time => (float)now;
        public static int frameCount { get; internal set; }
    }

    // Stand-in only: the frame loop that Unity's player runs; the example and the tests step it.
    public static class Engine
    {
        public static void Step()
        {
            Time.now += Time.deltaTime;
            Time.frameCount++;
            InputSystem.InputSystem.BeginFrame();
            foreach (Behaviour b in Live())
            {
                if (b.started || !b.isActiveAndEnabled) continue;
                b.started = true;
                if (b.Call("Start") is IEnumerator routine && b is MonoBehaviour m) m.StartCoroutine(routine);
            }
            foreach (Behaviour b in Live())
                if (b.started && b.isActiveAndEnabled) b.Call("Update");
            Coroutine.ResumeAll();
            Object.DestroyDoomed();
            InputSystem.InputSystem.EndFrame();
        }

        public static void Run(float seconds)
        {
            for (int i = 0; i < Math.Round(seconds / Time.deltaTime); i++) Step();
        }

        static Behaviour[] Live() => GameObject.scene.Where(g => g.activeInHierarchy)
            .SelectMany(g => g.components.OfType<Behaviour>()).ToArray();

        // Empties the scene, for a fresh start.
        public static void Reset()
        {
            foreach (GameObject g in GameObject.scene.ToArray()) g.DestroyNow();
            Object.DestroyDoomed();
            Coroutine.running.Clear();
            InputSystem.InputSystem.Reset();
            Time.now = 0;
            Time.frameCount = 0;
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

        public static Object Load(string path) => prefabs.TryGetValue(path, out GameObject prefab) ? prefab : null;

        // Stand-in only: registers a prefab, a template whose build fills each fresh copy.
        public static GameObject Add(string path, Action<GameObject> build)
        {
            GameObject prefab = new GameObject(path.Substring(path.LastIndexOf('/') + 1)) { build = build };
            GameObject.scene.Remove(prefab);
            prefabs[path] = prefab;
            return prefab;
        }
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message) { }
    }

    public static class Debug
    {
        /// <summary>
        /// Prints to standard output with a [log] prefix instead of writing to Unity's console.
        /// </summary>
        public static void Log(object message) => Console.WriteLine($"[log] {message}");
    }

    public static class Application
    {
        /// <summary>
        /// Fixed at false, as in a built player; Unity returns true when running in the Editor.
        /// </summary>
        public static bool isEditor => false;
        /// <summary>
        /// Resolves Assets against the current directory, unlike Unity, whose path depends on the
        /// project or player data folder.
        /// </summary>
        public static string dataPath => System.IO.Path.GetFullPath("Assets");
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Returns the machine name, so every process on one machine shares it; Unity returns a
        /// per-device identifier instead.
        /// </summary>
        public static string deviceUniqueIdentifier => Environment.MachineName;
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1920 by 1080 here, whereas Unity reports the actual screen or window size.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    public static class Cursor
    {
        /// <summary>
        /// Only stored here; in Unity, setting it shows or hides the system cursor.
        /// </summary>
        public static bool visible;
    }

    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public class SerializeField : Attribute { }
    public class HideInInspector : Attribute { }
    public class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
}
