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

        public override string ToString() => "(normal:" + normal + ", distance:" + distance + ")";
    }
}
