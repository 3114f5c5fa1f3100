// Stand-in for UnityEngine Collider, BoxCollider, SphereCollider, CapsuleCollider, MeshCollider, Collision: shapes in world space from the transform, which Physics tests rays, spheres and overlaps against.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        // World axis-aligned bounds; a plain collider is a point at the transform.
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        // The shape in world space: a point, segment or box grown by a radius.
        internal virtual Shape shape => Shape.Point(transform.position, 0f);

        // The body it moves with: a Rigidbody on its object or a parent.
        internal Rigidbody attachedBody => gameObject.GetComponentInParent<Rigidbody>(true);

        // Enabled on an active object: seen by queries and contacts.
        internal bool live => IsAlive(this) && enabled && gameObject.activeInHierarchy;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        public override Bounds bounds => Mesh.TransformBounds(new Bounds(center, size), transform);

        internal override Shape shape => Shape.Box(transform.TransformPoint(center), transform.rotation, Vector3.Scale(size, transform.lossyScale) * 0.5f);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
                return new Bounds(transform.TransformPoint(center), Vector3.one * (2f * r));
            }
        }

        internal override Shape shape => Shape.Point(transform.TransformPoint(center), bounds.extents.x);
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        // 0, 1, 2 = the X, Y, Z axis.
        public int direction { get; set; } = 1;

        public override Bounds bounds
        {
            get
            {
                float d = 2f * radius, h = Mathf.Max(height, d);
                Vector3 size = direction == 0 ? new Vector3(h, d, d) : direction == 2 ? new Vector3(d, d, h) : new Vector3(d, h, d);
                return Mesh.TransformBounds(new Bounds(center, size), transform);
            }
        }

        // The segment between the two caps' centres, the radius scaled by the larger of the other two axes' scales.
        internal override Shape shape
        {
            get
            {
                Vector3 s = transform.lossyScale, axis = direction == 0 ? Vector3.right : direction == 2 ? Vector3.forward : Vector3.up;
                float along = Mathf.Abs(Vector3.Dot(s, axis)), across = direction == 0 ? Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))
                    : direction == 2 ? Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)) : Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.z));
                float r = radius * across, half = Mathf.Max(0f, height * along * 0.5f - r);
                Vector3 c = transform.TransformPoint(center), dir = (transform.rotation * axis) * half;
                return Shape.Segment(c - dir, c + dir, r);
            }
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }

        public override Bounds bounds => sharedMesh != null ? Mesh.TransformBounds(sharedMesh.bounds, transform) : base.bounds;

        // The mesh's world bounds as a box.
        internal override Shape shape => Shape.Box(bounds.center, Quaternion.identity, bounds.extents);
    }

    public class Collision
    {
        public Collision() { }

        public Collision(Collider collider)
        {
            this.collider = collider;
        }

        public Collider collider { get; }
        public Transform transform => collider != null ? collider.transform : null;
        public GameObject gameObject => collider != null ? collider.gameObject : null;
    }
}
