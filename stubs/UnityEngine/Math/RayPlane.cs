// Stand-in for UnityEngine.Ray and Plane: a half-line and an infinite plane with real geometry.
using System;
using Newtonsoft.Json;

namespace UnityEngine
{
    [Serializable]
    public struct Ray
    {
        [SerializeField, JsonProperty] Vector3 m_Origin;
        [SerializeField, JsonProperty] Vector3 m_Direction;

        public Ray(Vector3 origin, Vector3 direction) { m_Origin = origin; m_Direction = direction.normalized; }

        [JsonIgnore] public Vector3 origin { get => m_Origin; set => m_Origin = value; }
        [JsonIgnore] public Vector3 direction { get => m_Direction; set => m_Direction = value.normalized; }

        public override string ToString() => "Origin: " + m_Origin + ", Dir: " + m_Direction;
    }

    [Serializable]
    public struct Plane
    {
        public Vector3 normal;
        public float distance;

        public Plane(Vector3 inNormal, Vector3 inPoint) { normal = inNormal.normalized; distance = -Vector3.Dot(normal, inPoint); }
        public Plane(Vector3 inNormal, float d) { normal = inNormal.normalized; distance = d; }

        public float GetDistanceToPoint(Vector3 point) => Vector3.Dot(normal, point) + distance;

        public bool Raycast(Ray ray, out float enter)
        {
            float along = Vector3.Dot(ray.direction, normal);
            float toPlane = -Vector3.Dot(ray.origin, normal) - distance;
            if (Math.Abs(along) < Mathf.Epsilon)
            {
                enter = 0f;
                return false;
            }
            enter = toPlane / along;
            return enter > 0f;
        }

        public override string ToString() => "(normal:" + normal + ", distance:" + distance + ")";
    }
}
