// Stand-in for DOTween's static API and its hidden updater object: live tweens advance each Update by (unscaled) delta time.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    public class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static DOTweenUpdater updater;
        static int lastStepFrame;

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
            => Make(getter, setter, endValue, duration, (a, b, t) => a * (1f - t) + b * t, (a, b) => a + b);

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
            => Make(getter, setter, endValue, duration, (a, b, t) => (int)Math.Round(a * (1d - t) + b * (double)t), (a, b) => a + b);

        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
            => Make(getter, setter, endValue, duration, (a, b, t) => a * (1f - t) + b * t, (a, b) => a + b);

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
            => Make(getter, setter, endValue, duration, (a, b, t) => a * (1f - t) + b * t, (a, b) => a + b);

        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
            => Make(getter, setter, endValue, duration,
                (a, b, t) => new Color(a.r * (1f - t) + b.r * t, a.g * (1f - t) + b.g * t, a.b * (1f - t) + b.b * t, a.a * (1f - t) + b.a * t),
                (a, b) => new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a));

        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
            => To(() => startValue, setter, endValue, duration);

        /// <summary>
        /// The punch here moves along a smooth sine for each half swing, while DOTween builds its
        /// punch from straight moves between computed points, so positions in between differ.
        /// </summary>
        public static Tweener Punch(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 direction, float duration, int vibrato = 10, float elasticity = 1f)
        {
            Vector3 start = Vector3.zero;
            return Offset(duration, () => start = getter(), o => setter(start + o), t => direction * PunchCurve(t, vibrato, duration, elasticity));
        }

        public static Sequence Sequence()
        {
            var s = new Sequence();
            Register(s);
            return s;
        }

        public static int Kill(object targetOrId, bool complete = false)
        {
            int count = 0;
            foreach (Tween t in Matching(targetOrId))
            {
                if (complete) t.DoComplete(false);
                if (t.active) t.Kill();
                count++;
            }
            return count;
        }

        public static bool IsTweening(object targetOrId, bool alsoCheckIfIsPlaying = false)
        {
            foreach (Tween t in Matching(targetOrId))
                if (!alsoCheckIfIsPlaying || IsPlaying(t)) return true;
            return false;
        }

        public static List<Tween> TweensByTarget(object target, bool playingOnly = false)
        {
            List<Tween> list = null;
            foreach (Tween t in tweens.ToArray())
                if (t.active && t.parent == null && ReferenceEquals(t.target, target) && (!playingOnly || IsPlaying(t)))
                    (list ??= new List<Tween>()).Add(t);
            return list;
        }

        // ---- Used by the extension methods ----

        internal static Tweener Make<T>(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add)
        {
            var tw = new Tweener(duration);
            T start = default, end = endValue;
            tw.startup = () =>
            {
                start = getter();
                end = tw.isRelative ? add(start, endValue) : endValue;
            };
            tw.apply = (e, loop) => setter(loop == 0 && e == 1f ? end : lerp(start, end, loop + e));
            Register(tw);
            return tw;
        }

        // A tween that adds a time-dependent offset to values captured at its start; the offset is zero at the end.
        internal static Tweener Offset(float duration, Action capture, Action<Vector3> apply, Func<float, Vector3> offset)
        {
            var tw = new Tweener(duration);
            tw.startup = capture;
            tw.apply = (e, loop) => apply(e == 1f ? Vector3.zero : offset(e));
            Register(tw);
            return tw;
        }

        // Out to the punch, back past the start by elasticity, with amplitude falling to zero at the end.
        internal static float PunchCurve(float t, int vibrato, float duration, float elasticity)
        {
            int halves = 2 * Math.Max(1, (int)Math.Round(vibrato * duration));
            float x = t * halves;
            int half = Math.Min((int)x, halves - 1);
            float amplitude = 1f - (float)half / halves;
            if (half % 2 == 1) amplitude *= -Mathf.Clamp01(elasticity);
            return amplitude * Mathf.Sin((x - half) * Mathf.PI);
        }

        internal static void Register(Tween t)
        {
            tweens.Add(t);
            if (updater == null || Time.frameCount < lastStepFrame)
            {
                var go = new GameObject("[DOTween]");
                go.hideFlags = HideFlags.HideInHierarchy;
                UnityEngine.Object.DontDestroyOnLoad(go);
                updater = go.AddComponent<DOTweenUpdater>();
                lastStepFrame = Time.frameCount;
            }
        }

        internal static void Step(float deltaTime, float unscaledDeltaTime)
        {
            lastStepFrame = Time.frameCount;
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.active || t.parent != null) continue;
                if (IsDestroyed(t.target))
                {
                    t.Kill();
                    continue;
                }
                try
                {
                    t.Advance(t.independentUpdate ? unscaledDeltaTime : deltaTime);
                }
                catch (Exception e)
                {
                    SafeMode(e, t);
                }
            }
            tweens.RemoveAll(t => !t.active || t.parent != null);
        }

        internal static void Clear(DOTweenUpdater from)
        {
            if (from != updater) return;
            foreach (Tween t in tweens) t.Kill();
            tweens.Clear();
        }

        internal static bool IsDestroyed(object target) => target is UnityEngine.Object o && o == null;

        internal static bool IsPlaying(Tween t)
        {
            for (Tween p = t; p != null; p = p.parent)
                if (!p.playing || p.complete) return false;
            return true;
        }

        // Live tweens (nested ones too) whose target or id is the given object.
        internal static List<Tween> Matching(object targetOrId)
        {
            var list = new List<Tween>();
            if (targetOrId == null) return list;
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.active || t.parent != null) continue;
                if (Matches(t, targetOrId)) list.Add(t);
                if (t is Sequence s)
                    foreach (Tween n in s.Nested())
                        if (n.active && Matches(n, targetOrId)) list.Add(n);
            }
            return list;
        }

        static bool Matches(Tween t, object targetOrId) => ReferenceEquals(t.target, targetOrId) || Equals(t.id, targetOrId);

        internal static void Fire(TweenCallback callback, Tween owner)
        {
            if (callback == null) return;
            try
            {
                callback();
            }
            catch (Exception e)
            {
                SafeMode(e, owner);
            }
        }

        // Safe mode (DOTween's default): what a tween's setter or callback throws is logged as a warning and kills that tween.
        internal static void SafeMode(Exception e, Tween t)
        {
            Debug.LogWarning("DOTween safe mode: a tween's setter or callback threw " + e.GetType().Name + ": " + e.Message + "; the tween is killed");
            while (t.parent != null) t = t.parent;
            t.Kill();
        }
    }

    internal sealed class DOTweenUpdater : MonoBehaviour
    {
        void Update() => DOTween.Step(Time.deltaTime, Time.unscaledDeltaTime);

        void OnDestroy() => DOTween.Clear(this);
    }

    public static class DOVirtual
    {
        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
            => DOTween.To(() => from, x => onVirtualUpdate(x), to, duration);

        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            Sequence s = DOTween.Sequence();
            s.AddInterval(delay);
            s.onComplete = callback;
            s.independentUpdate = ignoreTimeScale;
            return s;
        }
    }
}
