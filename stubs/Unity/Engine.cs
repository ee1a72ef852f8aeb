// Stand-in for the Unity engine (UnityEngine, UnityEngine.SceneManagement): objects, components,
// the hierarchy, coroutines, the frame loop and scene loading, doing Unity's work for the game's scripts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string _name = "";
        internal bool destroyed;
        public virtual string name { get { return _name; } set { _name = value; } }
        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
        public static bool operator ==(Object a, Object b) { bool la = a, lb = b; return la && lb ? ReferenceEquals(a, b) : la == lb; }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return ReferenceEquals(this, o); }
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public static T Instantiate<T>(T original) where T : Object { return Instantiate(original, null); }

        // A deep copy of the GameObject and its children; references inside the copy point into the copy.
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var root = original as GameObject ?? ((Component)(object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var copy = CloneTree(root, parent, map);
            copy.name = root.name + "(Clone)";
            // Public fields are copied as Unity serializes them; private ones keep their initial values.
            foreach (var pair in map.ToList())
                if (pair.Key is Component c && !(c is Transform))
                    for (var t = c.GetType(); t != typeof(Component); t = t.BaseType)
                        foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                            f.SetValue(pair.Value, Remap(f.GetValue(c), map));
            // Awake runs here on every behaviour in the copy, even on inactive objects and
            // disabled scripts, whereas Unity calls Awake only once the GameObject is active and
            // defers it for inactive copies until they are activated.
            foreach (var b in map.Values.OfType<MonoBehaviour>()) Engine.Call(b, "Awake");
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var g = new GameObject(src.name) { tag = src.tag };
            g.activeSelf = src.activeSelf;
            map[src] = g;
            map[src.transform] = g.transform;
            g.transform.localPosition = src.transform.localPosition;
            g.transform.localScale = src.transform.localScale;
            g.transform.eulerAngles = src.transform.eulerAngles;
            g.transform.SetParent(parent, false);
            foreach (var c in src.comps.Where(c => !(c is Transform)))
            {
                var n = (Component)Activator.CreateInstance(c.GetType());
                n.gameObject = g;
                g.comps.Add(n);
                map[c] = n;
            }
            foreach (var child in src.transform.children.ToList()) CloneTree(child.gameObject, g.transform, map);
            return g;
        }

        static object Remap(object v, Dictionary<Object, Object> map)
        {
            if (v is Object o) return map.TryGetValue(o, out var n) ? n : o;
            if (v is IList l && v.GetType().IsGenericType)
            {
                var list = (IList)Activator.CreateInstance(v.GetType());
                foreach (var x in l) list.Add(Remap(x, map));
                return list;
            }
            if (v is Array a)
            {
                var copy = (Array)a.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            if (v is Events.UnityEvent e)
            {
                var ev = new Events.UnityEvent();
                foreach (var d in e.calls)
                    ev.AddListener(d.Target is Object t && map.TryGetValue(t, out var nt)
                        ? (Events.UnityAction)Delegate.CreateDelegate(typeof(Events.UnityAction), nt, d.Method) : d);
                return ev;
            }
            return v;
        }

        /// <summary>
        /// Destruction happens at once here, so the object reads as destroyed on the very next
        /// line, whereas Unity only marks it and destroys it after the current Update loop.
        /// </summary>
        public static void Destroy(Object o)
        {
            if (!o) return;
            // Removing a single component sends no OnDestroy in this stub, whereas Unity sends
            // OnDestroy to a destroyed MonoBehaviour that had been active; here only whole-object
            // destruction through DestroyTree calls it.
            if (o is Component c && !(o is Transform)) { c.gameObject.comps.Remove(c); c.destroyed = true; return; }
            var g = o as GameObject ?? ((Component)o).gameObject;
            g.transform.SetParent(null, true);
            Engine.DestroyTree(g);
        }

        public static void DontDestroyOnLoad(Object o)
        {
            (o as GameObject ?? ((Component)o).gameObject).keep = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var g in Engine.objects.ToList())
                if (g.activeInHierarchy)
                    foreach (var c in g.comps) if (c is T t) return t;
            return null;
        }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> comps = new List<Component>();
        internal bool keep, prefab;
        public bool activeSelf { get; internal set; } = true;
        public string tag = "Untagged";
        public Transform transform { get; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            // Every GameObject gets a RectTransform here, so any transform can be cast to
            // RectTransform, whereas in Unity only UI objects have one and the others carry a
            // plain Transform.
            transform = new RectTransform { gameObject = this };
            comps.Add(transform);
            Engine.objects.Add(this);
        }

        public GameObject gameObject { get { return this; } }
        public bool activeInHierarchy { get { return activeSelf && !prefab && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
        /// <summary>
        /// Only the flag changes here, whereas Unity would also send OnEnable or OnDisable to the
        /// behaviours and run Awake on first activation.
        /// </summary>
        public void SetActive(bool value) { activeSelf = value; }
        public bool CompareTag(string t) { return tag == t; }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            comps.Add(c);
            if (c is MonoBehaviour m) Engine.Call(m, "Awake");
            return c;
        }

        public T GetComponent<T>() { return comps.OfType<T>().FirstOrDefault(); }
        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }
        /// <summary>
        /// Inactive children are included here, unlike Unity, whose parameterless
        /// GetComponentsInChildren and GetComponentInChildren skip components on inactive
        /// GameObjects.
        /// </summary>
        public T[] GetComponentsInChildren<T>() { return Tree().SelectMany(g => g.comps.OfType<T>()).ToArray(); }
        internal IEnumerable<GameObject> Tree()
        {
            yield return this;
            foreach (var c in transform.children.ToList())
                foreach (var g in c.gameObject.Tree()) yield return g;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
        public bool CompareTag(string t) { return gameObject.CompareTag(t); }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class YieldInstruction { }
    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal Func<bool> waiting;
        internal bool done;
        internal int frame;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine { owner = this };
            co.stack.Push(routine);
            Engine.routines.Add(co);
            Engine.Step(co);
            return co;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.done = true;
        }
    }

    public class Transform : Component, IEnumerable
    {
        Transform _parent;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Vector3 eulerAngles;

        public Transform parent { get { return _parent; } set { SetParent(value); } }
        public Vector3 lossyScale { get { return _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); } }
        public Vector3 position
        {
            // Parent rotation is ignored here: world position is the parent position plus the
            // parent-scaled local position, whereas Unity also rotates that offset; e.g. a parent
            // at (1,0,0) with scale (2,2,2) and local (1,0,0) gives (3,0,0) whatever its
            // eulerAngles are.
            get { return _parent == null ? localPosition : _parent.position + Vector3.Scale(_parent.lossyScale, localPosition); }
            set
            {
                if (_parent == null) { localPosition = value; return; }
                Vector3 d = value - _parent.position, s = _parent.lossyScale;
                localPosition = new Vector3(d.x / s.x, d.y / s.y, d.z / s.z);
            }
        }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            var world = position;
            if (_parent != null) _parent.children.Remove(this);
            _parent = p;
            if (p != null) p.children.Add(this);
            if (worldPositionStays) position = world;
        }

        public void Rotate(Vector3 eulers) { eulerAngles = eulerAngles + eulers; }
        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
    }

    public class RectTransform : Transform { }

    public class HideInInspector : Attribute { }

    // The player's handle on the stand-in: live objects, the frame loop, coroutines, scenes and prefabs.
    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Coroutine> routines = new List<Coroutine>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        public static bool quit;
        internal static int frameCount;

        public static IEnumerable<GameObject> Roots { get { return objects.Where(g => g.transform.parent == null).ToList(); } }
        public static IEnumerable<GameObject> Children(GameObject g) { return g.transform.children.Select(t => t.gameObject).ToList(); }

        // Takes a GameObject out of the scene: Instantiate makes live copies of it.
        public static GameObject Prefab(GameObject g)
        {
            foreach (var o in g.Tree()) { objects.Remove(o); o.prefab = true; }
            return g;
        }

        internal static void DestroyTree(GameObject g)
        {
            foreach (var o in g.Tree().ToList())
            {
                if (o.destroyed) continue;
                o.destroyed = true;
                objects.Remove(o);
                foreach (var c in o.comps) { c.destroyed = true; if (c is MonoBehaviour m) Call(m, "OnDestroy"); }
            }
        }

        internal static void Call(MonoBehaviour b, string method)
        {
            var key = (b.GetType(), method);
            if (!methods.TryGetValue(key, out var m))
            {
                for (var t = b.GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                methods[key] = m;
            }
            if (m == null) return;
            try
            {
                var r = m.Invoke(b, null);
                if (r is IEnumerator e) b.StartCoroutine(e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        internal static void Step(Coroutine co)
        {
            try
            {
                while (!co.done)
                {
                    if (co.waiting != null && co.waiting()) return;
                    co.waiting = null;
                    var top = co.stack.Peek();
                    if (!top.MoveNext())
                    {
                        co.stack.Pop();
                        if (co.stack.Count == 0) co.done = true;
                        continue;
                    }
                    var y = top.Current;
                    if (y is WaitForSeconds w) { float until = Time.time + w.seconds; co.waiting = () => Time.time < until; }
                    else if (y is Coroutine inner) co.waiting = () => !inner.done;
                    else if (y is WWW www) co.waiting = () => !www.isDone;
                    else if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                    co.frame = Engine.frameCount;
                    return;
                }
            }
            catch (Exception e) { co.done = true; Debug.LogException(e); }
        }

        // One frame: Start, Update, coroutines, then a pending scene load.
        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            frameCount++;
            var live = objects.ToList();
            foreach (var b in Behaviours(live))
                if (!b.started) { b.started = true; Call(b, "Start"); }
            foreach (var b in Behaviours(live))
                if (b.started) Call(b, "Update");
            foreach (var co in routines.ToList())
            {
                if (co.done || !co.owner || !co.owner.gameObject.activeInHierarchy) { routines.Remove(co); continue; }
                if (co.frame < frameCount) Step(co);
            }
            routines.RemoveAll(c => c.done);
            Input.keys.Clear();
            SceneManagement.SceneManager.LoadPending();
        }

        static IEnumerable<MonoBehaviour> Behaviours(List<GameObject> live)
        {
            foreach (var g in live)
                if (!g.destroyed && g.activeInHierarchy)
                    foreach (var c in g.comps.ToList())
                        if (c is MonoBehaviour b && b.enabled && !b.destroyed) yield return b;
        }

        internal static void Reset()
        {
            foreach (var g in Roots) DestroyTree(g);
            routines.Clear();
            Input.keys.Clear();
            quit = false;
        }

        internal static void Unload()
        {
            foreach (var g in Roots) if (!g.keep) DestroyTree(g);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
        public int buildIndex;
    }

    public static class SceneManager
    {
        static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        static Scene active;
        static int? pending;

        public static void AddScene(string name, Action build) { scenes.Add((name, build)); }
        public static Scene GetActiveScene() { return active; }
        public static void LoadScene(int index) { pending = index; }
        public static void LoadScene(string name) { pending = scenes.FindIndex(s => s.name == name); }

        internal static void LoadPending()
        {
            if (pending == null) return;
            int index = pending.Value;
            pending = null;
            if (index < 0 || index >= scenes.Count) { Debug.LogError("Scene " + index + " is not in the build"); return; }
            Engine.Unload();
            active = new Scene { name = scenes[index].name, buildIndex = index };
            scenes[index].build();
        }
    }
}
