// Stand-in for the Unity engine (UnityEngine): renderers, materials, particles, animator, camera, gizmos and cursor.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material
    {
        readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();
        internal Renderer owner;

        public Material() { }
        public Material(Material source) { if (source != null) _colors = new Dictionary<string, Color>(source._colors); }

        public Color GetColor(string name) { return _colors.TryGetValue(name, out var c) ? c : new Color(0, 0, 0, 0); }
        public void SetColor(string name, Color value) { _colors[name] = value; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material _material;

        public Material material
        {
            get
            {
                if (_material == null || _material.owner != this)
                    _material = new Material(_material) { owner = this };
                return _material;
            }
            set { _material = value; if (value != null) value.owner = this; }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public class LineRenderer : Renderer
    {
        Vector3[] _positions = new Vector3[0];

        public int positionCount
        {
            get { return _positions.Length; }
            set { System.Array.Resize(ref _positions, value); }
        }

        public void SetPositions(Vector3[] positions) { _positions = (Vector3[])positions.Clone(); }

        public int GetPositions(Vector3[] positions)
        {
            int n = Mathf.Min(positions.Length, _positions.Length);
            System.Array.Copy(_positions, positions, n);
            return n;
        }
    }

    public class ParticleSystem : Component
    {
        bool _emitting = true;
        public int emittedCount;
        public float startLifetime = 5;

        public EmissionModule emission { get { return new EmissionModule(this); } }

        /// <summary>
        /// Emit only adds to a counter; no particles are created or simulated.
        /// </summary>
        public void Emit(int count) { emittedCount += count; }

        public struct EmissionModule
        {
            readonly ParticleSystem _system;
            internal EmissionModule(ParticleSystem system) { _system = system; }

            public bool enabled
            {
                get { return _system._emitting; }
                set { _system._emitting = value; }
            }
        }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> _params = new Dictionary<string, bool>();

        /// <summary>
        /// A trigger stays set until ResetTrigger, since no state machine runs here to consume it
        /// as a transition does in Unity.
        /// </summary>
        public void SetTrigger(string name) { _params[name] = true; }
        public void ResetTrigger(string name) { _params[name] = false; }
        public bool GetBool(string name) { return _params.TryGetValue(name, out var v) && v; }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (var c in FindObjectsOfType<Camera>())
                {
                    if (c.enabled && c.tag == "MainCamera") return c;
                    // When no enabled camera is tagged MainCamera, this returns the first camera
                    // found, even an untagged or disabled one, where Unity returns null.
                    if (first == null) first = c;
                }
                return first;
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float unitsPerPixel = 2 * orthographicSize / Screen.height;
            Vector3 p = transform.position;
            return new Vector3(p.x + (position.x - Screen.width / 2f) * unitsPerPixel,
                p.y + (position.y - Screen.height / 2f) * unitsPerPixel, p.z + position.z);
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }
}
