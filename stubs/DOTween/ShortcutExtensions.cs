// Stand-in for DOTween's DO* shortcuts on Transform, RectTransform, UI graphics, CanvasGroup, AudioSource and Material.
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        /// <summary>
        /// Shake offsets and scrambled digits come from a random source with a fixed seed, so the
        /// same calls in the same order give the same values on every run. DOTween draws them from
        /// Unity's random numbers instead.
        /// </summary>
        static readonly System.Random random = new System.Random(7);

        // ---- Component: kill, complete, query by target ----

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);

        public static int DOComplete(this Component target, bool withCallbacks = false)
        {
            int count = 0;
            foreach (Tween t in DOTween.Matching(target))
                if (ReferenceEquals(t.target, target))
                {
                    t.DoComplete(withCallbacks);
                    count++;
                }
            return count;
        }

        public static bool DOIsTweening(this Component target, bool alsoCheckIfIsPlaying = false)
        {
            foreach (Tween t in DOTween.Matching(target))
                if (ReferenceEquals(t.target, target) && (!alsoCheckIfIsPlaying || DOTween.IsPlaying(t))) return true;
            return false;
        }

        // ---- Transform ----

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            Tweener tw = null;
            tw = DOTween.To(() => target.position, v => target.position = Snap(v, tw), endValue, duration);
            return Setup(tw, target, snapping);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            Tweener tw = null;
            tw = DOTween.To(() => target.position.y, v => target.position = WithY(target.position, Snap(v, tw)), endValue, duration);
            return Setup(tw, target, snapping);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            Tweener tw = null;
            tw = DOTween.To(() => target.localPosition, v => target.localPosition = Snap(v, tw), endValue, duration);
            return Setup(tw, target, snapping);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            Tweener tw = null;
            tw = DOTween.To(() => target.localPosition.y, v => target.localPosition = WithY(target.localPosition, Snap(v, tw)), endValue, duration);
            return Setup(tw, target, snapping);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
            => DOTween.To(() => target.localScale, v => target.localScale = v, endValue, duration).SetTarget(target);

        public static Tweener DOScale(this Transform target, float endValue, float duration)
            => target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
            => DOTween.To(() => target.localScale.y, v => target.localScale = WithY(target.localScale, v), endValue, duration).SetTarget(target);

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => Rotate(target, false, endValue, duration, mode);

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => Rotate(target, true, endValue, duration, mode);

        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
            => DOTween.Punch(() => target.localScale, v => target.localScale = v, punch, duration, vibrato, elasticity).SetTarget(target);

        public static Tweener DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f, bool snapping = false)
        {
            Tweener tw = null;
            tw = DOTween.Punch(() => target.localPosition, v => target.localPosition = Snap(v, tw), punch, duration, vibrato, elasticity);
            return Setup(tw, target, snapping);
        }

        public static Tweener DOShakeScale(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            Vector3 start = Vector3.zero;
            Vector3[] path = ShakePath(duration, strength, vibrato, randomness, fadeOut);
            return DOTween.Offset(duration, () => start = target.localScale, o => target.localScale = start + o, t => Along(path, t)).SetTarget(target);
        }

        public static Tweener DOShakeRotation(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            Quaternion start = Quaternion.identity;
            Vector3[] path = ShakePath(duration, strength, vibrato, randomness, fadeOut);
            return DOTween.Offset(duration, () => start = target.localRotation, o => target.localRotation = start * Quaternion.Euler(o), t => Along(path, t)).SetTarget(target);
        }

        public static Sequence DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            Vector3 start = Vector3.zero;
            int jumps = Math.Max(1, numJumps);
            var tw = new Tweener(duration) { ease = Ease.Linear, target = target };
            tw.options.snapping = snapping;
            tw.startup = () => start = target.position;
            tw.apply = (e, loop) =>
            {
                float f = e * jumps - Mathf.Floor(e * jumps);
                Vector3 v = e == 1f ? endValue : start * (1f - e) + endValue * e + Vector3.up * (jumpPower * 4f * f * (1f - f));
                target.position = Snap(v, tw);
            };
            DOTween.Register(tw);
            Sequence s = DOTween.Sequence().SetTarget(target);
            s.AddTween(tw, 0f);
            return s;
        }

        public static Tweener DOBlendableMoveBy(this Transform target, Vector3 byValue, float duration, bool snapping = false)
        {
            float previous = 0f;
            var tw = new Tweener(duration) { target = target };
            tw.options.snapping = snapping;
            tw.startup = () => previous = 0f;
            tw.apply = (e, loop) =>
            {
                Vector3 v = target.position + byValue * (e - previous);
                target.position = Snap(v, tw);
                previous = e;
            };
            DOTween.Register(tw);
            return tw;
        }

        public static Tweener DOBlendableRotateBy(this Transform target, Vector3 byValue, float duration, RotateMode mode = RotateMode.Fast)
            => BlendRotate(target, false, byValue, duration, mode);

        public static Tweener DOBlendableLocalRotateBy(this Transform target, Vector3 byValue, float duration, RotateMode mode = RotateMode.Fast)
            => BlendRotate(target, true, byValue, duration, mode);

        // ---- RectTransform ----

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            Tweener tw = null;
            tw = DOTween.To(() => target.anchoredPosition, v => target.anchoredPosition = new Vector2(Snap(v.x, tw), Snap(v.y, tw)), endValue, duration);
            return Setup(tw, target, snapping);
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            Tweener tw = null;
            tw = DOTween.To(() => target.anchoredPosition.x, v => target.anchoredPosition = new Vector2(Snap(v, tw), target.anchoredPosition.y), endValue, duration);
            return Setup(tw, target, snapping);
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            Tweener tw = null;
            tw = DOTween.To(() => target.anchoredPosition.y, v => target.anchoredPosition = new Vector2(target.anchoredPosition.x, Snap(v, tw)), endValue, duration);
            return Setup(tw, target, snapping);
        }

        // ---- UI graphics (Image, Text, TextMeshProUGUI ...) ----

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
            => DOTween.To(() => target.color, v => target.color = v, endValue, duration).SetTarget(target);

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
            => DOTween.To(() => target.color.a, v => { Color c = target.color; c.a = v; target.color = c; }, endValue, duration).SetTarget(target);

        /// <summary>
        /// This stub ignores richTextEnabled and scrambleChars. Rich-text tags are cut character by
        /// character like any other text, where DOTween keeps them whole.
        /// </summary>
        public static Tweener DOText(this Text target, string endValue, float duration, bool richTextEnabled = true, ScrambleMode scrambleMode = ScrambleMode.None, string scrambleChars = null)
        {
            string start = "";
            string end = endValue ?? "";
            var tw = new Tweener(duration) { target = target };
            tw.startup = () => start = target.text ?? "";
            tw.apply = (e, loop) => target.text = e == 1f ? end : PartialText(start, end, e, scrambleMode);
            DOTween.Register(tw);
            return tw;
        }

        // ---- Other components ----

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
            => DOTween.To(() => target.alpha, v => target.alpha = v, endValue, duration).SetTarget(target);

        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
            => DOTween.To(() => target.volume, v => target.volume = v, Mathf.Clamp01(endValue), duration).SetTarget(target);

        public static Tweener DOPitch(this AudioSource target, float endValue, float duration)
            => DOTween.To(() => target.pitch, v => target.pitch = v, endValue, duration).SetTarget(target);

        public static Tweener DOColor(this Material target, Color endValue, float duration)
            => DOTween.To(() => target.color, v => target.color = v, endValue, duration).SetTarget(target);

        // ---- Helpers ----

        static Vector3 WithY(Vector3 v, float y) => new Vector3(v.x, y, v.z);

        static Vector3 Round(Vector3 v) => new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z));

        static Tweener Setup(Tweener tw, object target, bool snapping)
        {
            tw.target = target;
            tw.options.snapping = snapping;
            return tw;
        }

        static float Snap(float v, Tweener tw) => tw.options.snapping ? Mathf.Round(v) : v;

        static Vector3 Snap(Vector3 v, Tweener tw) => tw.options.snapping ? Round(v) : v;

        static Tweener Rotate(Transform target, bool local, Vector3 endValue, float duration, RotateMode mode)
        {
            Quaternion startRotation = Quaternion.identity;
            Vector3 start = Vector3.zero, change = Vector3.zero;
            var tw = new Tweener(duration) { target = target };
            tw.startup = () =>
            {
                startRotation = local ? target.localRotation : target.rotation;
                start = startRotation.eulerAngles;
                change = mode == RotateMode.WorldAxisAdd ? endValue
                    : mode == RotateMode.FastBeyond360 ? endValue - start
                    : new Vector3(Mathf.DeltaAngle(start.x, endValue.x), Mathf.DeltaAngle(start.y, endValue.y), Mathf.DeltaAngle(start.z, endValue.z));
            };
            tw.apply = (e, loop) =>
            {
                Quaternion q = mode == RotateMode.WorldAxisAdd ? Quaternion.Euler(change * e) * startRotation
                    : e == 1f ? Quaternion.Euler(endValue) : Quaternion.Euler(start + change * e);
                if (local) target.localRotation = q; else target.rotation = q;
            };
            DOTween.Register(tw);
            return tw;
        }

        static Tweener BlendRotate(Transform target, bool local, Vector3 byValue, float duration, RotateMode mode)
        {
            float previous = 0f;
            var tw = new Tweener(duration) { target = target };
            tw.startup = () => previous = 0f;
            tw.apply = (e, loop) =>
            {
                Quaternion step = Quaternion.Euler(byValue * (e - previous));
                Quaternion current = local ? target.localRotation : target.rotation;
                Quaternion q = mode == RotateMode.WorldAxisAdd ? step * current : current * step;
                if (local) target.localRotation = q; else target.rotation = q;
                previous = e;
            };
            DOTween.Register(tw);
            return tw;
        }

        // Random points of a shake, shrinking when fadeOut is on; the path starts and ends at zero.
        static Vector3[] ShakePath(float duration, Vector3 strength, int vibrato, float randomness, bool fadeOut)
        {
            int steps = Math.Max(2, (int)Math.Round(vibrato * duration) + 1);
            var path = new Vector3[steps + 1];
            float spread = Mathf.Clamp(randomness, 0f, 180f) / 180f;
            for (int i = 1; i < steps; i++)
            {
                float amount = fadeOut ? 1f - (float)(i - 1) / (steps - 1) : 1f;
                float sign = i % 2 == 0 ? -1f : 1f;
                path[i] = new Vector3(
                    strength.x * amount * sign * (1f - spread * (float)random.NextDouble()),
                    strength.y * amount * sign * (1f - spread * (float)random.NextDouble()),
                    strength.z * amount * sign * (1f - spread * (float)random.NextDouble()));
            }
            return path;
        }

        static Vector3 Along(Vector3[] path, float t)
        {
            float x = Mathf.Clamp01(t) * (path.Length - 1);
            int i = Math.Min((int)x, path.Length - 2);
            float f = x - i;
            return path[i] * (1f - f) + path[i + 1] * f;
        }

        // The end text written up to the current share of its length, followed by the rest of the old text
        // (or scrambled digits in Numerals mode).
        static string PartialText(string start, string end, float e, ScrambleMode scrambleMode)
        {
            int shown = Mathf.Clamp((int)Math.Round(end.Length * e), 0, end.Length);
            var sb = new StringBuilder(end, 0, shown, Math.Max(end.Length, start.Length));
            if (scrambleMode == ScrambleMode.Numerals)
                for (int i = shown; i < end.Length; i++) sb.Append((char)('0' + random.Next(10)));
            else if (start.Length > shown)
                sb.Append(start, shown, start.Length - shown);
            return sb.ToString();
        }
    }
}
