// Stand-in for UnityEngine.Renderer, MeshRenderer and SpriteRenderer: they keep their values; a sprite renderer's bounds
// come from its sprite and its transform. Nothing is drawn.
namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material mat;

        public bool enabled { get; set; } = true;

        // A renderer made without data gets a blank material on first use.
        public Material material
        {
            get
            {
                if (mat == null)
                    mat = (Material)System.Activator.CreateInstance(typeof(Material), true);
                return mat;
            }
            set { mat = value; }
        }

        public virtual Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }

        public Color color { get; set; } = Color.white;

        // The sprite's rect around its pivot, in units of pixelsPerUnit, placed by the transform (position, rotation,
        // lossy scale); the axis-aligned box around it.
        public override Bounds bounds
        {
            get
            {
                Sprite s = sprite;
                if (s == null)
                    return new Bounds(transform.position, Vector3.zero);
                Vector2 min = -s.pivot / s.pixelsPerUnit;
                Vector2 max = (s.rect.size - s.pivot) / s.pixelsPerUnit;
                Vector3 a = transform.TransformPoint(new Vector3(min.x, min.y, 0f));
                Vector3 b = transform.TransformPoint(new Vector3(min.x, max.y, 0f));
                Vector3 c = transform.TransformPoint(new Vector3(max.x, max.y, 0f));
                Vector3 d = transform.TransformPoint(new Vector3(max.x, min.y, 0f));
                Vector3 lo = new Vector3(Mathf.Min(Mathf.Min(a.x, b.x), Mathf.Min(c.x, d.x)),
                    Mathf.Min(Mathf.Min(a.y, b.y), Mathf.Min(c.y, d.y)), Mathf.Min(Mathf.Min(a.z, b.z), Mathf.Min(c.z, d.z)));
                Vector3 hi = new Vector3(Mathf.Max(Mathf.Max(a.x, b.x), Mathf.Max(c.x, d.x)),
                    Mathf.Max(Mathf.Max(a.y, b.y), Mathf.Max(c.y, d.y)), Mathf.Max(Mathf.Max(a.z, b.z), Mathf.Max(c.z, d.z)));
                return new Bounds((lo + hi) * 0.5f, hi - lo);
            }
        }
    }
}
