// Stand-in for the Unity engine (UnityEngine): objects, game objects and components, with Unity's
// null rule (a destroyed object equals null), Instantiate, Destroy and the component messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity objects: a destroyed object compares equal to null, Instantiate copies a
    /// whole game object tree and returns the copy of the given object, and adding a component
    /// first adds each component its RequireComponent attributes name.
    /// </summary>
    public class Object
    {
        internal bool _destroyed;
        string _name;
        public virtual string name { get { return _name; } set { _name = value; } }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o._destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object o) { return o is Object u ? this == u : o == null && IsNull(this); }
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
        /// <summary>
        /// Gives the bare name, where Unity adds the type in parentheses.
        /// </summary>
        public override string ToString() { return name; }

        public static T Instantiate<T>(T original) where T : Object { return Clone(original, null, false, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return Clone(original, parent, false, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return Clone(original, null, false, (position, rotation)); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return Clone(original, parent, false, (position, rotation)); }

        static T Clone<T>(T original, Transform parent, bool worldStays, (Vector3, Quaternion)? pose) where T : Object
        {
            GameObject src = original is GameObject g ? g : ((Component)(object)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            Engine.BeginBuild();
            GameObject copy;
            try
            {
                copy = Engine.CloneTree(src, map);
                copy.name = src.name + "(Clone)";
                copy._isAsset = false;
                Transform t = copy.transform;
                if (parent != null) t.SetParent(parent, worldStays);
                if (pose.HasValue) { t.position = pose.Value.Item1; t.rotation = pose.Value.Item2; }
                else if (worldStays || parent == null) { t.position = src.transform.position; t.rotation = src.transform.rotation; }
            }
            finally { Engine.EndBuild(); }
            return (T)map[original];
        }

        public static void Destroy(Object obj) { Destroy(obj, 0); }
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            if (t > 0) Engine.DestroyLater(obj, t);
            else Engine.DestroyNow(obj);
        }
        /// <summary>
        /// Marks the root of the target's hierarchy, where Unity keeps only root objects and warns
        /// for others.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is GameObject g ? g : ((Component)target).gameObject;
            go.transform.root.gameObject._keep = true;
        }
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (var go in Engine.Objects)
                if (go.activeInHierarchy)
                    foreach (var c in go._components) if (c is T t) list.Add(t);
            return list.ToArray();
        }
        public static T FindObjectOfType<T>() where T : Object { var all = FindObjectsOfType<T>(); return all.Length > 0 ? all[0] : null; }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true, _keep, _isAsset;
        /// <summary>
        /// A plain field that takes any string, unlike Unity, which throws when a tag that is not
        /// defined is set.
        /// </summary>
        public string tag = "Untagged";
        public int layer;
        public Transform transform { get; private set; }
        public GameObject gameObject { get { return this; } }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            Engine.Objects.Add(this);
            transform = new Transform();
            Attach(transform);
        }

        public bool activeSelf { get { return _activeSelf; } }
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; t != null; t = t._parent)
                    if (!t.gameObject._activeSelf || t.gameObject._isAsset || t.gameObject._destroyed) return false;
                return true;
            }
        }
        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            var before = Engine.Snapshot(this);
            _activeSelf = value;
            Engine.Refresh(before);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            var c = (Component)Activator.CreateInstance(type, true);
            Engine.FillDefaults(c, type, 0);
            Attach(c);
            Engine.Added(c);
            return c;
        }
        internal void Attach(Component c) { c.gameObject = this; _components.Add(c); }

        public T GetComponent<T>() { foreach (var c in _components) if (c is T t) return t; return default(T); }
        public Component GetComponent(Type type) { foreach (var c in _components) if (type.IsInstanceOfType(c)) return c; return null; }
        public T[] GetComponents<T>() { var l = new List<T>(); foreach (var c in _components) if (c is T t) l.Add(t); return l.ToArray(); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var l = new List<T>();
            Collect(transform, l, includeInactive);
            return l.ToArray();
        }
        static void Collect<T>(Transform t, List<T> l, bool inactive)
        {
            if (!inactive && !t.gameObject.activeInHierarchy) return;
            foreach (var c in t.gameObject._components) if (c is T x) l.Add(x);
            foreach (var ch in t._children.ToArray()) Collect(ch, l, inactive);
        }

        internal void SendMessage(string methodName, object value)
        {
            if (!activeInHierarchy) return;
            foreach (var c in _components.ToArray())
                if (c is MonoBehaviour mb && !mb._destroyed) Engine.Call(mb, methodName, value);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;
        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                bool was = isActiveAndEnabled;
                _enabled = value;
                Engine.EnabledChanged(this, was);
            }
        }
        public bool isActiveAndEnabled { get { return _enabled && gameObject != null && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken, _started, _onEnabled;

        public static void print(object message) { Debug.Log(message); }

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }

        public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, -1); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.AddInvoke(this, methodName, time, repeatRate); }
        public bool IsInvoking(string methodName) { return Engine.IsInvoking(this, methodName); }
    }
}
