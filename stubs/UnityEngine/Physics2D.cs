// Stand-in for the Unity engine (UnityEngine): plain 2D physics — bodies with gravity and drag,
// axis-aligned box colliders that stop them, trigger/collision messages, raycasts, layers —
// and the 3D Physics.gravity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode2D { Impulse }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1, drag;
        public bool isKinematic, freezeRotation;

        /// <summary>
        /// The mode is ignored and there is no mass, so the whole force is added to velocity;
        /// Unity's Impulse does that only for a body of mass 1.
        /// </summary>
        public void AddForce(Vector2 force, ForceMode2D mode) { velocity += force; }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    var rb = t.GetComponent<Rigidbody2D>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        internal float[] Box()
        {
            Vector3 p = transform.position, s = transform.lossyScale;
            float hx = Math.Abs(size.x * s.x) / 2, hy = Math.Abs(size.y * s.y) / 2;
            return new[] { p.x - hx, p.y - hy, p.x + hx, p.y + hy };
        }
    }

    public class EdgeCollider2D : Collider2D
    {
        public Vector2[] points;
    }

    public class HingeJoint2D : Behaviour
    {
        public Rigidbody2D connectedBody;
        public Vector2 connectedAnchor;
    }

    public class Collision2D
    {
        public Collider2D collider;
        public Rigidbody2D rigidbody;
        public GameObject gameObject { get { return rigidbody != null ? rigidbody.gameObject : collider.gameObject; } }
        public Transform transform { get { return gameObject.transform; } }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point, normal;
        public float distance;
        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }

        static readonly List<string> _names = new List<string> { "Default", "Ignore Raycast" };
        public static int NameToLayer(string layerName)
        {
            int i = layerName == null ? -1 : _names.IndexOf(layerName);
            if (i >= 0 || layerName == null || _names.Count == 32) return i;
            // An unknown name is registered as a new layer, up to 32 of them, whereas Unity's
            // NameToLayer returns -1 for any name not defined in the project.
            _names.Add(layerName);
            return _names.Count - 1;
        }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
        const float Eps = 1e-4f, Skin = 0.01f;
        static Dictionary<(Collider2D, Collider2D), bool> _contacts = new Dictionary<(Collider2D, Collider2D), bool>();

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            Vector2 d = direction.normalized;
            var best = new RaycastHit2D { distance = float.PositiveInfinity };
            // Only box colliders are tested, so an edge collider never stops a ray here as it
            // would in Unity.
            foreach (var c in Object.FindObjectsOfType<BoxCollider2D>())
            {
                if (!c.enabled || (layerMask & 1 << c.gameObject.layer) == 0) continue;
                float[] b = c.Box();
                float t0 = 0, t1 = distance;
                int axis = -1;
                for (int k = 0; k < 2 && t0 <= t1; k++)
                {
                    float o = k == 0 ? origin.x : origin.y, v = k == 0 ? d.x : d.y;
                    if (v == 0) { if (o < b[k] || o > b[k + 2]) t0 = float.PositiveInfinity; continue; }
                    float ta = (b[k] - o) / v, tb = (b[k + 2] - o) / v;
                    if (ta > tb) { float x = ta; ta = tb; tb = x; }
                    if (ta > t0) { t0 = ta; axis = k; }
                    if (tb < t1) t1 = tb;
                }
                if (t0 > t1 || t0 >= best.distance) continue;
                Vector2 n = axis < 0 ? d * -1 : axis == 0 ? new Vector2(-Math.Sign(d.x), 0) : new Vector2(0, -Math.Sign(d.y));
                best = new RaycastHit2D { collider = c, point = origin + d * t0, normal = n, distance = t0 };
            }
            if (best.collider == null) best.distance = 0;
            return best;
        }

        /// <summary>
        /// Only enabled box colliders collide or send messages. Edge colliders, hinge joints and
        /// rotation are not simulated at all, unlike in Unity.
        /// </summary>
        public static void Simulate(float step)
        {
            var boxes = new List<BoxCollider2D>();
            foreach (var c in Object.FindObjectsOfType<BoxCollider2D>()) if (c.enabled) boxes.Add(c);
            var bodies = boxes.ConvertAll(c => c.attachedRigidbody);

            foreach (var rb in Object.FindObjectsOfType<Rigidbody2D>())
            {
                // Kinematic bodies are skipped entirely, so their velocity never moves them, while
                // in Unity a kinematic body still moves by its velocity.
                if (rb.isKinematic) continue;
                var own = new List<float[]>();
                var solid = new List<float[]>();
                for (int i = 0; i < boxes.Count; i++)
                    if (!boxes[i].isTrigger) (bodies[i] == rb ? own : solid).Add(boxes[i].Box());
                PushOut(rb, own, solid);
                rb.velocity += gravity * rb.gravityScale * step;
                rb.velocity *= 1 / (1 + rb.drag * step);
                Vector2 move = rb.velocity * step;
                Move(rb, own, solid, 0, move.x);
                Move(rb, own, solid, 1, move.y);
            }

            var now = new Dictionary<(Collider2D, Collider2D), bool>();
            var box = boxes.ConvertAll(c => c.Box());
            for (int i = 0; i < boxes.Count; i++)
                for (int j = i + 1; j < boxes.Count; j++)
                {
                    Rigidbody2D a = bodies[i], b = bodies[j];
                    bool trigger = boxes[i].isTrigger || boxes[j].isTrigger;
                    if (a == b || !trigger && (a == null || a.isKinematic) && (b == null || b.isKinematic)) continue;
                    if (Overlap(box[i], box[j], trigger ? 0 : Skin)) now[(boxes[i], boxes[j])] = trigger;
                }
            var before = _contacts;
            _contacts = now;
            foreach (var p in before)
                if (!Has(now, p.Key)) Send(p.Key, p.Value, "Exit");
            foreach (var p in now)
                Send(p.Key, p.Value, Has(before, p.Key) ? "Stay" : "Enter");
        }

        static bool Has(Dictionary<(Collider2D, Collider2D), bool> set, (Collider2D a, Collider2D b) p)
        {
            return set.ContainsKey(p) || set.ContainsKey((p.b, p.a));
        }

        static bool Overlap(float[] a, float[] b, float skin)
        {
            return a[0] < b[2] + skin && b[0] < a[2] + skin && a[1] < b[3] + skin && b[1] < a[3] + skin;
        }

        static void Shift(Rigidbody2D rb, List<float[]> own, int axis, float d)
        {
            Vector3 p = rb.transform.position;
            if (axis == 0) p.x += d; else p.y += d;
            rb.transform.position = p;
            foreach (var a in own) { a[axis] += d; a[axis + 2] += d; }
        }

        static void Stop(Rigidbody2D rb, int axis, float toward)
        {
            Vector2 v = rb.velocity;
            if (axis == 0 && v.x * toward > 0) v.x = 0;
            if (axis == 1 && v.y * toward > 0) v.y = 0;
            rb.velocity = v;
        }

        static void PushOut(Rigidbody2D rb, List<float[]> own, List<float[]> solid)
        {
            foreach (var s in solid)
                for (int i = 0; i < own.Count; i++)
                {
                    float[] a = own[i];
                    if (!Overlap(a, s, -Eps)) continue;
                    float best = float.PositiveInfinity, push = 0;
                    int axis = 0;
                    for (int k = 0; k < 2; k++)
                    {
                        float up = s[k + 2] - a[k], down = a[k + 2] - s[k];
                        if (up < best) { best = up; push = up; axis = k; }
                        if (down < best) { best = down; push = -down; axis = k; }
                    }
                    Shift(rb, own, axis, push);
                    Stop(rb, axis, -push);
                }
        }

        static void Move(Rigidbody2D rb, List<float[]> own, List<float[]> solid, int axis, float d)
        {
            if (d == 0) return;
            int o = 1 - axis;
            float dir = d;
            bool hit = false;
            foreach (var a in own)
                foreach (var s in solid)
                {
                    if (a[o + 2] <= s[o] + Eps || s[o + 2] <= a[o] + Eps) continue;
                    if (d > 0 && s[axis] >= a[axis + 2] - Eps && s[axis] - a[axis + 2] < d) { d = s[axis] - a[axis + 2]; hit = true; }
                    if (d < 0 && s[axis + 2] <= a[axis] + Eps && s[axis + 2] - a[axis] > d) { d = s[axis + 2] - a[axis]; hit = true; }
                }
            Shift(rb, own, axis, d);
            if (hit) Stop(rb, axis, dir);
        }

        static void Send((Collider2D a, Collider2D b) p, bool trigger, string phase)
        {
            Tell(p.a, p.b, trigger, phase);
            Tell(p.b, p.a, trigger, phase);
        }

        static void Tell(Collider2D self, Collider2D other, bool trigger, string phase)
        {
            if (self == null) return;
            string name = (trigger ? "OnTrigger" : "OnCollision") + phase + "2D";
            object arg = trigger ? (object)other : new Collision2D { collider = other, rigidbody = other.attachedRigidbody };
            self.gameObject.SendMessage(name, arg);
            Rigidbody2D rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != self.gameObject) rb.gameObject.SendMessage(name, arg);
        }
    }
}
