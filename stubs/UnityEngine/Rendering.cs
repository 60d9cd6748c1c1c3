// Stand-in for the Unity engine (not rebuilt here): what would be drawn, and the colliders. Nothing
// is drawn: cameras, renderers, meshes, materials, texts and particles keep the values they are
// given. Renderer.material and .materials hand out this renderer's own copies, as in Unity.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Material : Object
    {
        public Color color = Color.white;
        public Material() { }
        public Material(Material source)
        {
            name = source.name + " (Instance)";
            color = source.color;
        }
    }

    public class Sprite : Object { }

    public class Mesh : Object
    {
        Vector3[] points = new Vector3[0];
        public Vector3[] vertices { get => (Vector3[])points.Clone(); set => points = (Vector3[])value.Clone(); }
        public Bounds bounds { get; private set; }

        public void RecalculateBounds()
        {
            if (points.Length == 0) { bounds = new Bounds(); return; }
            Vector3 min = points[0], max = points[0];
            foreach (Vector3 p in points)
            {
                min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
                max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
            }
            bounds = new Bounds((min + max) * 0.5f, max - min);
        }

        /// <summary>Nothing is lit or drawn, so there are no normals to keep.</summary>
        public void RecalculateNormals() { }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        /// <summary>
        /// Only a setter is given. Unity's mesh getter, which hands the filter its own copy, is
        /// absent.
        /// </summary>
        public Mesh mesh { set => sharedMesh = value; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        [SerializeField] internal Material[] shared = new Material[0];
        bool owned;

        public Material sharedMaterial
        {
            get => shared.Length > 0 ? shared[0] : null;
            set { shared = new[] { value }; owned = false; }
        }
        public Material[] sharedMaterials
        {
            get => (Material[])shared.Clone();
            set { shared = (Material[])value.Clone(); owned = false; }
        }
        public Material material { get { Own(); return sharedMaterial; } set => sharedMaterial = value; }
        public Material[] materials { get { Own(); return sharedMaterials; } set => sharedMaterials = value; }

        void Own()
        {
            if (owned) return;
            shared = shared.Select(m => m == null ? null : new Material(m)).ToArray();
            owned = true;
        }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public class TextMesh : Component
    {
        public string text;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public Color backgroundColor;
    }

    public class Canvas : Behaviour { }

    public class ParticleSystem : Component
    {
        Color startColor;
        public MainModule main => new MainModule(this);
        public void Play() { }
        public void Emit(int count) { }

        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }
            public Color startColor { get => system.startColor; set => system.startColor = value; }
        }
    }

    public static class RenderSettings
    {
        public static Color fogColor;
    }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public abstract Bounds bounds { get; }

        internal static bool Overlap(Collider a, Collider b)
        {
            if (b is SphereCollider) (a, b) = (b, a);
            Bounds p = a.bounds, q = b.bounds;
            if (a is SphereCollider)
            {
                float r = p.extents.x;
                if (b is SphereCollider) return (p.center - q.center).sqrMagnitude < (r + q.extents.x) * (r + q.extents.x);
                Vector3 c = p.center, min = q.min, max = q.max;
                Vector3 near = new Vector3(Mathf.Clamp(c.x, min.x, max.x), Mathf.Clamp(c.y, min.y, max.y), Mathf.Clamp(c.z, min.z, max.z));
                return (c - near).sqrMagnitude < r * r;
            }
            return p.min.x < q.max.x && q.min.x < p.max.x && p.min.y < q.max.y && q.min.y < p.max.y && p.min.z < q.max.z && q.min.z < p.max.z;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        public override Bounds bounds
        {
            get
            {
                // Rotation is ignored: the box keeps its scaled size on the world axes. In Unity
                // the bounds enclose the rotated box, and overlaps use the oriented box.
                Vector3 s = Vector3.Scale(size, transform.lossyScale);
                return new Bounds(transform.TransformPoint(center), new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
            }
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                float d = 2 * radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
                return new Bounds(transform.TransformPoint(center), new Vector3(d, d, d));
            }
        }
    }
}
