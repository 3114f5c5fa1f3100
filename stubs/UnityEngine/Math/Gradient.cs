// Stand-in for UnityEngine.Gradient: colour and alpha keys, evaluated by linear blending.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }

        public Color Evaluate(float time)
        {
            Color c = Color.white;
            if (colorKeys != null && colorKeys.Length > 0)
            {
                var keys = (GradientColorKey[])colorKeys.Clone();
                Array.Sort(keys, (a, b) => a.time.CompareTo(b.time));
                c = keys[keys.Length - 1].color;
                if (time <= keys[0].time) c = keys[0].color;
                else
                    for (int i = 1; i < keys.Length; i++)
                        if (time <= keys[i].time)
                        {
                            float span = keys[i].time - keys[i - 1].time;
                            c = Color.Lerp(keys[i - 1].color, keys[i].color, span > 0f ? (time - keys[i - 1].time) / span : 1f);
                            break;
                        }
            }
            float alpha = 1f;
            if (alphaKeys != null && alphaKeys.Length > 0)
            {
                var keys = (GradientAlphaKey[])alphaKeys.Clone();
                Array.Sort(keys, (a, b) => a.time.CompareTo(b.time));
                alpha = keys[keys.Length - 1].alpha;
                if (time <= keys[0].time) alpha = keys[0].alpha;
                else
                    for (int i = 1; i < keys.Length; i++)
                        if (time <= keys[i].time)
                        {
                            float span = keys[i].time - keys[i - 1].time;
                            alpha = Mathf.Lerp(keys[i - 1].alpha, keys[i].alpha, span > 0f ? (time - keys[i - 1].time) / span : 1f);
                            break;
                        }
            }
            c.a = alpha;
            return c;
        }
    }
}
