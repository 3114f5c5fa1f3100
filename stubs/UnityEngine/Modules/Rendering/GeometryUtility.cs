// Stand-in for UnityEngine.GeometryUtility: camera frustum planes and the plane/box test computed for real.
namespace UnityEngine
{
    public sealed class GeometryUtility
    {
        // Left, right, bottom, top, near, far; normals point into the frustum.
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            float n = camera.nearClipPlane, f = camera.farClipPlane;
            Vector3 nbl = camera.ViewportToWorldPoint(new Vector3(0f, 0f, n)), nbr = camera.ViewportToWorldPoint(new Vector3(1f, 0f, n));
            Vector3 ntl = camera.ViewportToWorldPoint(new Vector3(0f, 1f, n)), ntr = camera.ViewportToWorldPoint(new Vector3(1f, 1f, n));
            Vector3 fbl = camera.ViewportToWorldPoint(new Vector3(0f, 0f, f)), fbr = camera.ViewportToWorldPoint(new Vector3(1f, 0f, f));
            Vector3 ftl = camera.ViewportToWorldPoint(new Vector3(0f, 1f, f)), ftr = camera.ViewportToWorldPoint(new Vector3(1f, 1f, f));
            Vector3 center = (nbl + nbr + ntl + ntr + fbl + fbr + ftl + ftr) / 8f;
            return new[]
            {
                Inward(nbl, ntl, fbl, center),
                Inward(nbr, fbr, ntr, center),
                Inward(nbl, fbl, nbr, center),
                Inward(ntl, ntr, ftl, center),
                Inward(nbl, nbr, ntl, center),
                Inward(fbl, ftl, fbr, center)
            };
        }

        private static Plane Inward(Vector3 a, Vector3 b, Vector3 c, Vector3 inside)
        {
            Vector3 normal = Vector3.Cross(b - a, c - a).normalized;
            if (Vector3.Dot(normal, inside - a) < 0f) normal = -normal;
            return new Plane(normal, a);
        }

        // False when the box lies wholly behind any plane.
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            Vector3 c = bounds.center, e = bounds.extents;
            foreach (var p in planes)
            {
                float reach = e.x * Mathf.Abs(p.normal.x) + e.y * Mathf.Abs(p.normal.y) + e.z * Mathf.Abs(p.normal.z);
                if (p.GetDistanceToPoint(c) + reach < 0f) return false;
            }
            return true;
        }
    }
}
