// Stand-in for UnityEngine.AnimationCurve and Keyframe: keys evaluated by cubic Hermite segments.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        [SerializeField, JsonProperty] float inSlope;
        [SerializeField, JsonProperty] float outSlope;
        [JsonIgnore] internal bool smooth;

        public Keyframe(float time, float value) { this.time = time; this.value = value; inSlope = 0f; outSlope = 0f; smooth = false; }

        [JsonIgnore] public float inTangent { get => inSlope; set => inSlope = value; }
        [JsonIgnore] public float outTangent { get => outSlope; set => outSlope = value; }
    }

    [Serializable]
    public class AnimationCurve
    {
        [SerializeField, JsonProperty] List<Keyframe> m_Curve = new List<Keyframe>();

        public AnimationCurve() { }

        [JsonIgnore]
        public Keyframe[] keys
        {
            get => m_Curve.ToArray();
        }

        [JsonIgnore] public int length => m_Curve.Count;

        // Adds a key in time order; returns its index, or -1 when a key already has that time.
        public int AddKey(Keyframe key)
        {
            int index = 0;
            while (index < m_Curve.Count && m_Curve[index].time < key.time) index++;
            if (index < m_Curve.Count && m_Curve[index].time == key.time) return -1;
            m_Curve.Insert(index, key);
            return index;
        }

        // The new key gets smooth tangents, and so do its neighbours that were added this way: the
        // average slope between a key's neighbours, or the slope to its only neighbour at an end.
        public int AddKey(float time, float value)
        {
            Keyframe key = new Keyframe(time, value);
            key.smooth = true;
            int index = AddKey(key);
            if (index < 0) return index;
            for (int i = Math.Max(0, index - 1); i <= Math.Min(m_Curve.Count - 1, index + 1); i++)
                if (m_Curve[i].smooth) SmoothTangents(i);
            return index;
        }

        void SmoothTangents(int index)
        {
            Keyframe k = m_Curve[index];
            float slope = 0f;
            bool hasPrev = index > 0, hasNext = index < m_Curve.Count - 1;
            if (hasPrev && hasNext)
            {
                Keyframe p = m_Curve[index - 1], n = m_Curve[index + 1];
                float dtp = k.time - p.time, dtn = n.time - k.time;
                slope = ((k.value - p.value) / dtp * dtn + (n.value - k.value) / dtn * dtp) / (dtp + dtn);
            }
            else if (hasPrev)
            {
                Keyframe p = m_Curve[index - 1];
                slope = (k.value - p.value) / (k.time - p.time);
            }
            else if (hasNext)
            {
                Keyframe n = m_Curve[index + 1];
                slope = (n.value - k.value) / (n.time - k.time);
            }
            k.inTangent = slope;
            k.outTangent = slope;
            m_Curve[index] = k;
        }

        public float Evaluate(float time)
        {
            int count = m_Curve.Count;
            if (count == 0) return 0f;
            // Times outside the keys always clamp to the end values here. Unity does that only
            // under its default wrap modes, and it also offers loop and ping-pong, which this stub
            // lacks.
            if (time <= m_Curve[0].time) return m_Curve[0].value;
            if (time >= m_Curve[count - 1].time) return m_Curve[count - 1].value;
            int i = 1;
            while (m_Curve[i].time < time) i++;
            Keyframe k0 = m_Curve[i - 1], k1 = m_Curve[i];
            float dt = k1.time - k0.time;
            if (dt <= 0f) return k1.value;
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
            float s = (time - k0.time) / dt;
            float s2 = s * s, s3 = s2 * s;
            float h00 = 2f * s3 - 3f * s2 + 1f;
            float h10 = s3 - 2f * s2 + s;
            float h01 = -2f * s3 + 3f * s2;
            float h11 = s3 - s2;
            // Keyframe has no tangent weights in this stub, so every segment is a plain Hermite
            // curve, where Unity also supports weighted segments.
            return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
        }
    }
}
