// Stand-in for UnityEngine Physics, RaycastHit, QueryTriggerInteraction: rays, sphere casts and overlap checks against the shapes of the live colliders, nearest hit first; each physics step sends trigger and collision messages for the colliders that start, keep or stop touching. No forces.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Unity's third value, Collide, is absent here. UseGlobal includes triggers, as Unity does
    /// under its default queriesHitTriggers setting.
    /// </summary>
    public enum QueryTriggerInteraction
    {
        UseGlobal = 0,
        Ignore = 1
    }

    /// <summary>
    /// distance is internal here, while Unity's RaycastHit makes it public and also has fields this
    /// stub lacks, such as the hit normal.
    /// </summary>
    public struct RaycastHit
    {
        public Collider collider { get; set; }
        public Vector3 point { get; set; }
        public Transform transform => collider != null ? collider.transform : null;
        internal float distance;
    }

    public class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        /// <summary>
        /// gravity is only stored, and nothing in this stub applies it to bodies, unlike Unity.
        /// </summary>
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => SphereCast(origin, 0f, direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => SphereCast(ray.origin, 0f, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

        /// <summary>
        /// Hits come sorted nearest first in this stub, while Unity's RaycastAll and SphereCastAll
        /// return them in no set order.
        /// </summary>
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => SphereCastAll(origin, 0f, direction, maxDistance, layerMask, queryTriggerInteraction);

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            RaycastHit[] hits = SphereCastAll(origin, radius, direction, maxDistance, layerMask, queryTriggerInteraction);
            hitInfo = hits.FirstOrDefault();
            return hits.Length > 0;
        }

        public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => SphereCastAll(ray.origin, radius, ray.direction, maxDistance, layerMask, queryTriggerInteraction);

        // Every collider the swept sphere touches, nearest first.
        static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction triggers)
        {
            var hits = new List<RaycastHit>();
            direction = direction.normalized;
            if (direction == Vector3.zero) return hits.ToArray();
            foreach (Collider c in Colliders(layerMask, triggers))
            {
                if (!CrossesBounds(c.bounds, origin, direction, radius, maxDistance, out float far)) continue;
                Shape shape = c.shape;
                if (shape.Sweep(origin, direction, radius, Mathf.Min(maxDistance, far), out float distance))
                    hits.Add(new RaycastHit { collider = c, point = shape.SurfacePoint(origin + direction * distance), distance = distance });
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        public static bool CheckBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            Shape box = Shape.Box(center, orientation, halfExtents);
            return Colliders(layerMask, queryTriggerInteraction).Any(c => box.Overlaps(c.shape));
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Colliders(layerMask, queryTriggerInteraction).Any(c => c.shape.Distance(position) <= radius);

        // The live colliders on the mask's layers; triggers unless the caller ignores them.
        static IEnumerable<Collider> Colliders(int layerMask, QueryTriggerInteraction triggers) =>
            LiveColliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0 && !(c.isTrigger && triggers == QueryTriggerInteraction.Ignore));

        static IEnumerable<Collider> LiveColliders() =>
            EngineLoop.AllGameObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Collider>()).Where(c => c.enabled);

        // Whether the swept sphere passes through the bounds grown by its radius, and how far along it leaves them.
        static bool CrossesBounds(Bounds bounds, Vector3 origin, Vector3 direction, float radius, float maxDistance, out float far)
        {
            Vector3 lo = bounds.min - Vector3.one * radius, hi = bounds.max + Vector3.one * radius;
            float near = 0f;
            far = maxDistance;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(direction[i]) < 1e-8f)
                {
                    if (origin[i] < lo[i] || origin[i] > hi[i]) return false;
                    continue;
                }
                float t1 = (lo[i] - origin[i]) / direction[i], t2 = (hi[i] - origin[i]) / direction[i];
                near = Mathf.Max(near, Mathf.Min(t1, t2));
                far = Mathf.Min(far, Mathf.Max(t1, t2));
            }
            return near <= far;
        }

        // ---- Contacts ----
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        // One physics step's contacts: pairs where a body takes part (a trigger with any body, a collision with a moving one)
        // get OnTrigger/OnCollision Enter, Stay or Exit on both objects.
        internal static void SendContacts()
        {
            var all = LiveColliders().Select(c => (collider: c, bounds: c.bounds, body: c.attachedBody)).ToArray();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < all.Length; i++)
            {
                if (all[i].body == null || !all[i].body.detectCollisions) continue;
                for (int j = 0; j < all.Length; j++)
                {
                    var (a, b) = (all[i], all[j]);
                    if ((b.body != null && (j <= i || !b.body.detectCollisions)) || a.body == b.body) continue;
                    bool trigger = a.collider.isTrigger || b.collider.isTrigger;
                    if (!trigger && (a.body == null || a.body.isKinematic) && (b.body == null || b.body.isKinematic)) continue;
                    if (Intersect(a.bounds, b.bounds) && a.collider.shape.Overlaps(b.collider.shape)) now.Add((a.collider, b.collider));
                }
            }
            var before = touching;
            touching = now;
            foreach (var pair in now)
                Send(pair, before.Contains(pair) ? "Stay" : "Enter");
            foreach (var pair in before)
                if (!now.Contains(pair) && pair.Item1.live && pair.Item2.live) Send(pair, "Exit");
        }

        static bool Intersect(Bounds a, Bounds b) =>
            a.min.x <= b.max.x && b.min.x <= a.max.x && a.min.y <= b.max.y && b.min.y <= a.max.y && a.min.z <= b.max.z && b.min.z <= a.max.z;

        static void Send((Collider a, Collider b) pair, string phase)
        {
            bool trigger = pair.a.isTrigger || pair.b.isTrigger;
            Tell(pair.a, pair.b, trigger, phase);
            Tell(pair.b, pair.a, trigger, phase);
        }

        // The message goes to the collider's object and to its body's object, disabled scripts included, as Unity sends it;
        // a collider that an earlier message switched off gets none.
        static void Tell(Collider self, Collider other, bool trigger, string phase)
        {
            if (!self.live) return;
            string message = (trigger ? "OnTrigger" : "OnCollision") + phase;
            object arg = trigger ? (object)other : new Collision(other);
            self.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            Rigidbody body = self.attachedBody;
            if (body != null && body.gameObject != self.gameObject) body.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }

        internal static void Reset() => touching.Clear();
    }
}
