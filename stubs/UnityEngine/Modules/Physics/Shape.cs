// Stand-in geometry for the physics queries: a collider's world shape as a core (a point, a segment or an oriented box) grown by a radius.
using System;

namespace UnityEngine
{
    internal struct Shape
    {
        enum Kind { Point, Segment, Box }

        Kind kind;
        Vector3 a, b, half;
        Quaternion rotation;
        float radius;

        public static Shape Point(Vector3 p, float radius) => new Shape { kind = Kind.Point, a = p, radius = radius };
        public static Shape Segment(Vector3 from, Vector3 to, float radius) => new Shape { kind = Kind.Segment, a = from, b = to, radius = radius };
        public static Shape Box(Vector3 centre, Quaternion rotation, Vector3 half) =>
            new Shape { kind = Kind.Box, a = centre, rotation = rotation, half = new Vector3(Mathf.Abs(half.x), Mathf.Abs(half.y), Mathf.Abs(half.z)) };

        // The core's point nearest to p (p itself inside a box).
        Vector3 Closest(Vector3 p)
        {
            switch (kind)
            {
                case Kind.Segment:
                    Vector3 ab = b - a;
                    float len = ab.sqrMagnitude;
                    return len < 1e-12f ? a : a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / len);
                case Kind.Box:
                    Vector3 local = Quaternion.Inverse(rotation) * (p - a);
                    local = new Vector3(Mathf.Clamp(local.x, -half.x, half.x), Mathf.Clamp(local.y, -half.y, half.y), Mathf.Clamp(local.z, -half.z, half.z));
                    return a + rotation * local;
                default:
                    return a;
            }
        }

        // Distance from p to the shape's surface; zero or less on or inside it.
        public float Distance(Vector3 p) => (p - Closest(p)).magnitude - radius;

        // The surface point nearest to p outside the shape.
        public Vector3 SurfacePoint(Vector3 p)
        {
            Vector3 c = Closest(p), d = p - c;
            return d.sqrMagnitude < 1e-12f ? c : c + d.normalized * radius;
        }

        // Whether the two shapes touch or overlap.
        public bool Overlaps(Shape other)
        {
            if (kind == Kind.Point) return other.Distance(a) <= radius;
            if (other.kind == Kind.Point) return Distance(other.a) <= other.radius;
            if (kind == Kind.Segment) return MinAlongSegment(this, other) <= 0f;
            if (other.kind == Kind.Segment) return MinAlongSegment(other, this) <= 0f;
            return BoxesOverlap(this, other);
        }

        // The least distance from the segment's points to the other shape, less the segment's radius: a convex function of the point's place, searched by thirds.
        static float MinAlongSegment(Shape segment, Shape other)
        {
            float lo = 0f, hi = 1f;
            Func<float, float> f = t => other.Distance(Vector3.LerpUnclamped(segment.a, segment.b, t));
            for (int i = 0; i < 40 && hi - lo > 1e-5f; i++)
            {
                float m1 = lo + (hi - lo) / 3f, m2 = hi - (hi - lo) / 3f;
                if (f(m1) <= f(m2)) hi = m2; else lo = m1;
            }
            return f((lo + hi) * 0.5f) - segment.radius;
        }

        // Separating axes of two oriented boxes: their six face normals and the nine edge crossings.
        static bool BoxesOverlap(Shape p, Shape q)
        {
            Vector3[] pa = { p.rotation * Vector3.right, p.rotation * Vector3.up, p.rotation * Vector3.forward };
            Vector3[] qa = { q.rotation * Vector3.right, q.rotation * Vector3.up, q.rotation * Vector3.forward };
            Vector3 d = q.a - p.a;
            bool Separated(Vector3 axis)
            {
                if (axis.sqrMagnitude < 1e-8f) return false;
                float rp = p.half.x * Mathf.Abs(Vector3.Dot(axis, pa[0])) + p.half.y * Mathf.Abs(Vector3.Dot(axis, pa[1])) + p.half.z * Mathf.Abs(Vector3.Dot(axis, pa[2]));
                float rq = q.half.x * Mathf.Abs(Vector3.Dot(axis, qa[0])) + q.half.y * Mathf.Abs(Vector3.Dot(axis, qa[1])) + q.half.z * Mathf.Abs(Vector3.Dot(axis, qa[2]));
                return Mathf.Abs(Vector3.Dot(axis, d)) > rp + rq;
            }
            for (int i = 0; i < 3; i++)
            {
                if (Separated(pa[i]) || Separated(qa[i])) return false;
                for (int j = 0; j < 3; j++)
                    if (Separated(Vector3.Cross(pa[i], qa[j]))) return false;
            }
            return true;
        }

        // A sphere of the given radius swept from origin along the unit direction: the distance at which it first touches the shape,
        // by steps of the free distance (each step safe for a convex shape). A sphere that starts touching it does not hit it.
        public bool Sweep(Vector3 origin, Vector3 direction, float sphereRadius, float maxDistance, out float distance)
        {
            distance = 0f;
            if (Distance(origin) <= sphereRadius) return false;
            for (int i = 0; i < 200 && distance <= maxDistance; i++)
            {
                float free = Distance(origin + direction * distance) - sphereRadius;
                if (free < 1e-4f) return true;
                distance += free;
            }
            return false;
        }
    }
}
