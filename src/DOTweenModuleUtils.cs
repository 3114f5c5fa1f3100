using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// The game's spring ease for popups: an EaseFunction that overshoots, settles and ends at exactly 1.
    /// </summary>
    public static class DOTweenModuleUtils
    {
        public static float SpringFunction(float time, float duration, float overshootOrAmplitude, float period)
        {
            float t = duration > 0f ? Mathf.Clamp01(time / duration) : 1f;
            float rest = 1f - t;
            return 1f - rest * rest * rest * Mathf.Cos(2.5f * Mathf.PI * t);
        }
    }
}
