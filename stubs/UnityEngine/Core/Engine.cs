// Stand-in for the Unity engine (UnityEngine): the player loop that the host (the example, the
// tests) drives one fixed-length frame at a time, with Time, coroutines and Invoke timers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Time
    {
        internal static bool _inFixed;
        internal static float _frameDelta;
        public static float timeScale = 1;
        public static float fixedDeltaTime = 0.02f;
        public static float deltaTime { get { return _inFixed ? fixedDeltaTime : _frameDelta; } }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal float _s; public WaitForSeconds(float seconds) { _s = seconds; } }
    public sealed class WaitForSecondsRealtime : YieldInstruction { internal float _s; public WaitForSecondsRealtime(float time) { _s = time; } }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour _owner;
        internal IEnumerator _routine;
        internal bool _done, _endOfFrame, _realtime;
        internal float _wake;
        internal int _frame;
        internal Coroutine _waitFor;
    }

    public static class Engine
    {
        public static float FrameLength = 0.02f;
        public static bool QuitRequested;
        public static readonly List<Exception> Errors = new List<Exception>();
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        class Timer { public Object target; public MonoBehaviour owner; public string method; public float time, repeat; }
        static readonly List<Timer> _timers = new List<Timer>();
        static readonly List<MonoBehaviour> _pendingAwake = new List<MonoBehaviour>();
        static int _building;
        static double _fixedAccumulator;
        static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();

        public static void Run(int frames) { for (int i = 0; i < frames && !QuitRequested; i++) Frame(); }
        public static void RunSeconds(float seconds) { Run((int)Math.Ceiling(seconds / FrameLength)); }

        public static void Frame()
        {
            SceneManager.LoadPending();
            Time.frameCount++;
            // Each frame here lasts exactly FrameLength, whatever real time has passed, while
            // Unity measures the time between frames.
            Time.unscaledDeltaTime = FrameLength;
            Time.unscaledTime += FrameLength;
            Time._frameDelta = FrameLength * Time.timeScale;
            Time.time += Time._frameDelta;
            Guard(() => AudioSource.AdvanceAll(FrameLength));
            StartPending();
            _fixedAccumulator += Time._frameDelta;
            // The catch-up loop has no upper bound, while Unity limits a frame's fixed steps
            // through Time.maximumDeltaTime; at timeScale 3, one 0.02 frame adds 0.06 and runs
            // three FixedUpdates, the small tolerance letting the last 0.02 through despite float
            // error.
            while (Time.timeScale > 0 && _fixedAccumulator >= Time.fixedDeltaTime - 1e-6)
            {
                _fixedAccumulator -= Time.fixedDeltaTime;
                Time._inFixed = true;
                Broadcast("FixedUpdate");
                Guard(() => Physics2D.Simulate(Time.fixedDeltaTime));
                Time._inFixed = false;
            }
            Broadcast("Update");
            RunCoroutines(false);
            RunTimers();
            Broadcast("LateUpdate");
            RunCoroutines(true);
            Input.EndFrame();
            InControl.InputManager.ActiveDevice.controls.EndFrame();
        }

        public static void Reset()
        {
            foreach (var go in Objects.ToArray()) if (go != null && go.transform._parent == null) DestroyNow(go);
            Objects.Clear(); _coroutines.Clear(); _timers.Clear(); _pendingAwake.Clear(); Errors.Clear();
            _building = 0; _fixedAccumulator = 0; QuitRequested = false;
            Time.timeScale = 1; Time.time = Time.unscaledTime = 0; Time.frameCount = 0;
            Input.Clear();
            InControl.InputManager.ActiveDevice.controls.Clear();
            SceneManager.Clear();
        }

        public static GameObject Prefab(string name) { var go = new GameObject(name); go._isAsset = true; return go; }

        static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e) { if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException; Errors.Add(e); Console.Error.WriteLine(e); }
        }

        static List<MonoBehaviour> Live()
        {
            var l = new List<MonoBehaviour>();
            foreach (var go in Objects.ToArray())
                if (go.activeInHierarchy)
                    foreach (var c in go._components.ToArray())
                        if (c is MonoBehaviour mb && mb._enabled && mb._awoken) l.Add(mb);
            return l;
        }

        static void StartPending()
        {
            for (bool again = true; again;)
            {
                again = false;
                foreach (var mb in Live())
                    if (!mb._started && !mb._destroyed && mb.isActiveAndEnabled) { mb._started = true; again = true; Call(mb, "Start", null); }
            }
        }

        static void Broadcast(string message)
        {
            foreach (var mb in Live())
                if (mb._started && !mb._destroyed && mb.isActiveAndEnabled) Call(mb, message, null);
        }

        internal static MethodInfo Find(Type type, string name)
        {
            if (_methods.TryGetValue((type, name), out var m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && mi.GetParameters().Length <= 1) { m = mi; break; }
            return _methods[(type, name)] = m;
        }

        internal static bool Call(MonoBehaviour mb, string name, object arg)
        {
            var m = Find(mb.GetType(), name);
            if (m == null) return false;
            Guard(() =>
            {
                object r = m.Invoke(mb, m.GetParameters().Length == 1 ? new[] { arg } : null);
                if (r is IEnumerator e && m.ReturnType == typeof(IEnumerator)) StartCoroutine(mb, e);
            });
            return true;
        }

        // Objects added while a scene is built or a copy is made wake once all their fields are set.
        internal static void BeginBuild() { _building++; }
        internal static void EndBuild()
        {
            if (--_building > 0) return;
            var list = _pendingAwake.ToArray();
            _pendingAwake.Clear();
            foreach (var mb in list) if (!mb._destroyed && mb.gameObject.activeInHierarchy) Wake(mb);
        }

        internal static void Added(Component c)
        {
            if (!(c is MonoBehaviour mb) || c.gameObject._isAsset) return;
            if (_building > 0) _pendingAwake.Add(mb);
            else if (c.gameObject.activeInHierarchy) Wake(mb);
        }

        static void Wake(MonoBehaviour mb)
        {
            if (!mb._awoken) { mb._awoken = true; Call(mb, "Awake", null); }
            if (!mb._destroyed && mb.isActiveAndEnabled && !mb._onEnabled) { mb._onEnabled = true; Call(mb, "OnEnable", null); }
        }

        internal static List<(MonoBehaviour, bool)> Snapshot(GameObject go)
        {
            var l = new List<(MonoBehaviour, bool)>();
            foreach (var mb in go.GetComponentsInChildren<MonoBehaviour>(true)) l.Add((mb, mb.gameObject.activeInHierarchy));
            return l;
        }

        internal static void Refresh(List<(MonoBehaviour, bool)> before)
        {
            foreach (var (mb, was) in before)
            {
                if (mb._destroyed) continue;
                bool now = mb.gameObject.activeInHierarchy;
                if (now && !was)
                {
                    if (_building > 0 && !mb._awoken) { if (!_pendingAwake.Contains(mb)) _pendingAwake.Add(mb); }
                    else Wake(mb);
                }
                else if (!now && was)
                {
                    if (mb._onEnabled) { mb._onEnabled = false; Call(mb, "OnDisable", null); }
                    StopCoroutines(mb);
                }
            }
        }

        internal static void EnabledChanged(Behaviour b, bool was)
        {
            if (!(b is MonoBehaviour mb) || !mb._awoken) return;
            if (mb.isActiveAndEnabled && !mb._onEnabled) { mb._onEnabled = true; Call(mb, "OnEnable", null); }
            else if (!mb.isActiveAndEnabled && mb._onEnabled) { mb._onEnabled = false; Call(mb, "OnDisable", null); }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                foreach (Transform ch in go.transform) DestroyNow(ch.gameObject);
                foreach (var c in go._components.ToArray()) DestroyComponent(c);
                if (go.transform._parent != null) go.transform._parent._children.Remove(go.transform);
                go._destroyed = true;
                Objects.Remove(go);
            }
            else if (obj is Transform t) DestroyNow(t.gameObject);
            else if (obj is Component c) { DestroyComponent(c); c.gameObject._components.Remove(c); }
            else obj._destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c._destroyed) return;
            if (c is MonoBehaviour mb)
            {
                if (mb._onEnabled) { mb._onEnabled = false; Call(mb, "OnDisable", null); }
                StopCoroutines(mb);
                if (mb._awoken) Call(mb, "OnDestroy", null);
            }
            c._destroyed = true;
        }

        internal static void DestroyLater(Object obj, float t) { _timers.Add(new Timer { target = obj, time = Time.time + t, repeat = -1 }); }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { _owner = owner, _routine = routine };
            _coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            bool more = false;
            Guard(() => more = co._routine.MoveNext());
            if (!more) { co._done = true; return; }
            object y = co._routine.Current;
            co._frame = Time.frameCount; co._endOfFrame = false; co._realtime = false; co._wake = 0; co._waitFor = null;
            if (y is WaitForSeconds w) co._wake = Time.time + w._s;
            else if (y is WaitForSecondsRealtime r) { co._realtime = true; co._wake = Time.unscaledTime + r._s; }
            else if (y is WaitForEndOfFrame) co._endOfFrame = true;
            else if (y is Coroutine c) co._waitFor = c;
            else if (y is IEnumerator e) co._waitFor = StartCoroutine(co._owner, e);
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in _coroutines.ToArray())
            {
                if (co._done || co._owner._destroyed || co._endOfFrame != endOfFrame) continue;
                if (co._waitFor != null ? !co._waitFor._done
                    : co._wake > 0 ? (co._realtime ? Time.unscaledTime : Time.time) < co._wake - 1e-5f
                    : !endOfFrame && co._frame == Time.frameCount) continue;
                Step(co);
            }
            _coroutines.RemoveAll(c => c._done || c._owner._destroyed);
        }

        internal static void StopCoroutines(MonoBehaviour mb) { foreach (var co in _coroutines) if (co._owner == (object)mb) co._done = true; }

        internal static void AddInvoke(MonoBehaviour mb, string method, float time, float repeat)
        {
            _timers.Add(new Timer { owner = mb, method = method, time = Time.time + time, repeat = repeat });
        }
        internal static bool IsInvoking(MonoBehaviour mb, string method) { return _timers.Exists(t => t.owner == (object)mb && t.method == method); }

        static void RunTimers()
        {
            foreach (var t in _timers.ToArray())
            {
                if (t.time > Time.time + 1e-5f || !_timers.Contains(t)) continue;
                if (t.owner == null)
                {
                    _timers.Remove(t);
                    if (t.target) DestroyNow(t.target);
                    continue;
                }
                if (t.owner._destroyed) { _timers.Remove(t); continue; }
                if (t.repeat > 0) t.time += t.repeat; else _timers.Remove(t);
                if (t.owner.gameObject.activeInHierarchy) Call(t.owner, t.method, null);
            }
        }

        internal static void DestroyScene()
        {
            foreach (var go in Objects.ToArray())
                if (!go._destroyed && go.transform._parent == null && !go._keep) DestroyNow(go);
        }

        // A new scene's fields are given what a scene file would hold: empty lists and arrays, events,
        // and instances of serializable classes.
        internal static void FillDefaults(object o, Type type, int depth)
        {
            // Nesting stops after six levels of serializable classes, while Unity's serializer
            // goes ten levels deep.
            if (depth > 6) return;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && (t.Namespace == null || !t.Namespace.StartsWith("UnityEngine")); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // The NonSerialized attribute is not checked here, so a null public field
                    // marked with it is filled too, which Unity's serializer leaves alone.
                    if (f.GetValue(o) != null || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) || f.IsInitOnly) continue;
                    Type ft = f.FieldType;
                    object v = null;
                    if (ft.IsArray) v = Array.CreateInstance(ft.GetElementType(), 0);
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(ft);
                    else if (ft.IsClass && !ft.IsAbstract && ft != typeof(string) && !typeof(Object).IsAssignableFrom(ft)
                        && !typeof(Delegate).IsAssignableFrom(ft) && ft.IsDefined(typeof(SerializableAttribute), false) && ft.GetConstructor(Type.EmptyTypes) != null)
                    {
                        v = Activator.CreateInstance(ft);
                        FillDefaults(v, ft, depth + 1);
                    }
                    if (v != null) f.SetValue(o, v);
                }
        }

        internal static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var pairs = new List<(Component, Component)>();
            GameObject root = CloneObjects(src, null, map, pairs);
            foreach (var (s, d) in pairs)
            {
                if (s is Transform) continue;
                if (s is Behaviour sb) ((Behaviour)d)._enabled = sb._enabled;
                // Every instance field of the copied component is carried over, private and
                // non-serialized ones too, except readonly reference fields, while Unity's
                // Instantiate copies only serialized fields and leaves the rest at their initial
                // values.
                for (Type t = s.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsInitOnly || f.FieldType.IsValueType) f.SetValue(d, CopyValue(f.GetValue(s), map));
            }
            return root;
        }

        static GameObject CloneObjects(GameObject src, Transform parent, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(src.name) { tag = src.tag, layer = src.layer, _activeSelf = src._activeSelf, _isAsset = src._isAsset };
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform._parent = parent;
            if (parent != null) parent._children.Add(go.transform);
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            go.transform.localScale = src.transform.localScale;
            foreach (var c in src._components)
            {
                if (c is Transform) continue;
                var d = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(d);
                map[c] = d;
                pairs.Add((c, d));
            }
            foreach (var c in go._components) Added(c);
            foreach (var ch in src.transform._children) CloneObjects(ch.gameObject, go.transform, map, pairs);
            return go;
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum || v is Delegate) return v;
            if (map.TryGetValue(v, out var m)) return m;
            if (v is Object) return v;
            Type t = v.GetType();
            if (v is Array a)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var x in (IList)v) nl.Add(CopyValue(x, map));
                return nl;
            }
            if (v is Events.UnityEventBase ev) return ev.CloneForInstantiate();
            if (t.IsValueType || !t.IsDefined(typeof(SerializableAttribute), false) || t.Assembly == typeof(object).Assembly) return v;
            object copy = Activator.CreateInstance(t, true);
            // Recording the copy before filling its fields means two fields holding one object get
            // one shared copy and cycles end; Unity's serializer, without SerializeReference,
            // gives each field its own copy.
            map[v] = copy;
            for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                foreach (var f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(copy, CopyValue(f.GetValue(v), map));
            return copy;
        }
    }
}
