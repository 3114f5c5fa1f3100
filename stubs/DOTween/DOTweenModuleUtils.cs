// Stand-in for the project's DOTweenModuleUtils.SpringFunction: a spring ease (EaseFunction) that overshoots, settles and ends at exactly 1.
using UnityEngine;

namespace DG.Tweening
{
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
