// Stand-in for DOTween (DG.Tweening): tweens and sequences that run, once played, on the engine's
// frame loop through a hidden driver component.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public enum Ease { Linear, OutQuad, OutExpo }
    public enum RotateMode { Fast, FastBeyond360 }
    public enum UpdateType { Normal, Late, Fixed }

    public abstract class Tween
    {
        internal UpdateType updateType;
        internal bool independent, playing, done;
        internal Sequence parent;
        internal TweenCallback onComplete;

        // Advances by dt; returns the time left over once complete, or -1 (running, or ended quietly).
        internal float Step(float dt)
        {
            if (done) return -1;
            float left = Advance(dt);
            if (left >= 0) { done = true; onComplete?.Invoke(); }
            return left;
        }
        internal abstract float Advance(float dt);
    }

    public class Tweener : Tween
    {
        internal object target;
        internal float duration, elapsed;
        internal bool started;
        internal Ease ease = Ease.OutQuad;
        internal Action begin;
        internal Action<float> apply;

        internal override float Advance(float dt)
        {
            if (target is Object o && o == null) { done = true; return -1; }
            if (!started) { started = true; begin(); }
            elapsed += dt;
            if (elapsed >= duration) { apply(1); return elapsed - duration; }
            float k = elapsed / duration;
            apply(ease == Ease.Linear ? k : ease == Ease.OutQuad ? k * (2 - k) : 1 - MathF.Pow(2, -10 * k));
            return -1;
        }
    }

    public sealed class Sequence : Tween
    {
        readonly List<Tween> _items = new List<Tween>();
        int _index;

        public Sequence Append(Tween t) { t.parent = this; _items.Add(t); return this; }

        internal override float Advance(float dt)
        {
            for (; _index < _items.Count; _index++)
            {
                var t = _items[_index];
                dt = t.Step(dt);
                if (dt < 0) { done = t.done; return -1; }
            }
            return dt;
        }
    }

    sealed class DOTweenDriver : MonoBehaviour
    {
        static DOTweenDriver _instance;
        static readonly List<Tween> _tweens = new List<Tween>();

        internal static void Add(Tween t)
        {
            if (_instance == null)
            {
                _tweens.Clear();
                var go = new GameObject("[DOTween]");
                Object.DontDestroyOnLoad(go);
                _instance = go.AddComponent<DOTweenDriver>();
            }
            _tweens.Add(t);
        }

        void Update() { Run(UpdateType.Normal); }
        void FixedUpdate() { Run(UpdateType.Fixed); }
        void LateUpdate() { Run(UpdateType.Late); }

        static void Run(UpdateType type)
        {
            foreach (var t in _tweens.ToArray())
                if (t.updateType == type && t.parent == null)
                    try { t.Step(t.independent ? Time.unscaledDeltaTime : Time.deltaTime); }
                    catch (Exception e) { t.done = true; Engine.Errors.Add(e); Debug.LogError(e); }
            _tweens.RemoveAll(t => t.done || t.parent != null);
        }
    }

    public static class DOTween
    {
        public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            return ShortcutExtensions.Make(null, getter, setter, endValue, duration, Mathf.Lerp);
        }
        public static Sequence Sequence() { return new Sequence(); }
    }

    public static class ShortcutExtensions
    {
        internal static Tweener Make<T>(object target, Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp)
        {
            T start = default(T);
            return new Tweener { target = target, duration = duration, begin = () => start = get(), apply = k => set(k >= 1 ? end : lerp(start, end, k)) };
        }

        /// <summary>
        /// Tweens in this stub run only after Play, while DOTween plays new tweens on its own under
        /// its default settings; a tween appended to a sequence is left for the sequence to step.
        /// </summary>
        public static T Play<T>(this T t) where T : Tween
        {
            if (!t.playing && !t.done) { t.playing = true; if (t.parent == null) DOTweenDriver.Add(t); }
            return t;
        }
        /// <summary>
        /// The complete argument is ignored in this stub: the tween just stops where it is, with no
        /// jump to its end value and no OnComplete, unlike DOTween, where Kill(true) completes it
        /// first.
        /// </summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t != null) t.done = true;
        }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tweener { t.ease = ease; return t; }
        public static T SetUpdate<T>(this T t, UpdateType updateType) where T : Tween { t.updateType = updateType; t.independent = false; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.updateType = UpdateType.Normal; t.independent = isIndependentUpdate; return t; }

        static float Wrap(float a) { return a - 360 * MathF.Floor((a + 180) / 360); }

        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration)
        {
            return Make(t, () => t.position, v => t.position = v, endValue, duration, Vector3.Lerp);
        }
        /// <summary>
        /// The snapping argument is ignored in this stub, while DOTween rounds the tweened value to
        /// whole numbers when it is true.
        /// </summary>
        public static Tweener DOMoveY(this Transform t, float endValue, float duration, bool snapping = false)
        {
            return Make(t, () => t.position.y, y => { var p = t.position; p.y = y; t.position = p; }, endValue, duration, Mathf.Lerp);
        }
        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration)
        {
            return Make(t, () => t.localPosition, v => t.localPosition = v, endValue, duration, Vector3.Lerp);
        }
        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration)
        {
            return Make(t, () => t.localScale, v => t.localScale = v, endValue, duration, Vector3.Lerp);
        }
        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Make(t, () => t.eulerAngles, v => t.eulerAngles = v, endValue, duration, (a, b, k) =>
            {
                var c = b - a;
                if (mode == RotateMode.Fast) c = new Vector3(Wrap(c.x), Wrap(c.y), Wrap(c.z));
                return a + c * k;
            });
        }
        /// <summary>
        /// Snapping is ignored here too, while DOTween rounds the shaken position when it is true.
        /// </summary>
        public static Tweener DOShakePosition(this Transform t, float duration, float strength, int vibrato, float randomness, bool snapping, bool fadeOut)
        {
            int n = Math.Max(2, (int)(vibrato * duration));
            var points = new Vector3[n + 1];
            float angle = Random.Range(0f, 360f);
            for (int i = 1; i < n; i++)
            {
                angle += 180 + Random.Range(-randomness, randomness);
                float s = fadeOut ? strength * (n - i) / n : strength, r = angle * MathF.PI / 180;
                points[i] = new Vector3(MathF.Cos(r) * s, MathF.Sin(r) * s, 0);
            }
            Vector3 origin = default(Vector3);
            return Make(t, () => { origin = t.position; return 0f; }, k =>
            {
                float f = k * n;
                int i = Math.Min((int)f, n - 1);
                t.position = origin + Vector3.Lerp(points[i], points[i + 1], f - i);
            }, 1f, duration, Mathf.Lerp).SetEase(Ease.Linear);
        }
        public static Tweener DOColor(this SpriteRenderer r, Color endValue, float duration)
        {
            return Make(r, () => r.color, c => r.color = c, endValue, duration, Color.Lerp);
        }
        public static Tweener DOColor(this Image r, Color endValue, float duration)
        {
            return Make(r, () => r.color, c => r.color = c, endValue, duration, Color.Lerp);
        }
        public static Tweener DOColor(this Material m, Color endValue, string property, float duration)
        {
            return Make(null, () => m.GetColor(property), c => m.SetColor(property, c), endValue, duration, Color.Lerp);
        }
        public static Tweener DOFade(this AudioSource s, float endValue, float duration)
        {
            return Make(s, () => s.volume, v => s.volume = v, endValue, duration, Mathf.Lerp);
        }
    }
}
