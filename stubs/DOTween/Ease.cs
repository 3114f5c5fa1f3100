// Stand-in for DOTween's Ease enum and easing curves: each ease maps 0..1 time to 0..1 progress (start 0, end exactly 1).
using System;

namespace DG.Tweening
{
    /// <summary>
    /// DOTween's Flash, InFlash, OutFlash and InOutFlash eases are not defined in this stub.
    /// </summary>
    public enum Ease
    {
        Unset, Linear,
        InSine, OutSine, InOutSine,
        InQuad, OutQuad, InOutQuad,
        InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart,
        InQuint, OutQuint, InOutQuint,
        InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc,
        InElastic, OutElastic, InOutElastic,
        InBack, OutBack, InOutBack,
        InBounce, OutBounce, InOutBounce
    }

    internal static class EaseManager
    {
        const float Overshoot = 1.70158f;
        const double HalfPi = Math.PI / 2d;

        /// <summary>
        /// A tween's own overshoot, amplitude or period settings are never read in this stub.
        /// DOTween passes them to its curves and to custom eases, but here a custom ease always
        /// gets 1.70158 and 0.
        /// </summary>
        public static float Evaluate(Ease ease, EaseFunction custom, float t, float duration)
        {
            if (custom != null)
                return duration > 0f ? custom(t * duration, duration, Overshoot, 0f) : 1f;
            if (t <= 0f) return 0f;
            if (t >= 1f) return 1f;
            return (float)Curve(ease, t);
        }

        static double Curve(Ease ease, double t)
        {
            const double s = Overshoot, s2 = Overshoot * 1.525;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1d - Math.Cos(t * HalfPi);
                case Ease.OutSine: return Math.Sin(t * HalfPi);
                case Ease.InOutSine: return -0.5d * (Math.Cos(Math.PI * t) - 1d);
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return -t * (t - 2d);
                case Ease.InOutQuad: return t < 0.5d ? 2d * t * t : -1d + (4d - 2d * t) * t;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return Math.Pow(t - 1d, 3) + 1d;
                case Ease.InOutCubic: return t < 0.5d ? 4d * t * t * t : 1d + 4d * Math.Pow(t - 1d, 3);
                case Ease.InQuart: return Math.Pow(t, 4);
                case Ease.OutQuart: return 1d - Math.Pow(t - 1d, 4);
                case Ease.InOutQuart: return t < 0.5d ? 8d * Math.Pow(t, 4) : 1d - 8d * Math.Pow(t - 1d, 4);
                case Ease.InQuint: return Math.Pow(t, 5);
                case Ease.OutQuint: return 1d + Math.Pow(t - 1d, 5);
                case Ease.InOutQuint: return t < 0.5d ? 16d * Math.Pow(t, 5) : 1d + 16d * Math.Pow(t - 1d, 5);
                case Ease.InExpo: return Math.Pow(2d, 10d * (t - 1d));
                case Ease.OutExpo: return 1d - Math.Pow(2d, -10d * t);
                case Ease.InOutExpo: return t < 0.5d ? 0.5d * Math.Pow(2d, 20d * t - 10d) : 1d - 0.5d * Math.Pow(2d, -20d * t + 10d);
                case Ease.InCirc: return 1d - Math.Sqrt(1d - t * t);
                case Ease.OutCirc: return Math.Sqrt(1d - (t - 1d) * (t - 1d));
                case Ease.InOutCirc:
                    return t < 0.5d ? (1d - Math.Sqrt(1d - 4d * t * t)) / 2d : (Math.Sqrt(1d - Math.Pow(2d * t - 2d, 2)) + 1d) / 2d;
                case Ease.InElastic: return -Elastic(t - 1d, 0.3d, 1d);
                case Ease.OutElastic: return Elastic(t, 0.3d, -1d) + 1d;
                case Ease.InOutElastic:
                    return t < 0.5d ? -0.5d * Elastic(2d * t - 1d, 0.45d, 1d) : 0.5d * Elastic(2d * t - 1d, 0.45d, -1d) + 1d;
                case Ease.InBack: return t * t * ((s + 1d) * t - s);
                case Ease.OutBack: { double u = t - 1d; return u * u * ((s + 1d) * u + s) + 1d; }
                case Ease.InOutBack:
                    {
                        double u = 2d * t;
                        if (u < 1d) return 0.5d * u * u * ((s2 + 1d) * u - s2);
                        u -= 2d;
                        return 0.5d * (u * u * ((s2 + 1d) * u + s2) + 2d);
                    }
                case Ease.InBounce: return 1d - OutBounce(1d - t);
                case Ease.OutBounce: return OutBounce(t);
                case Ease.InOutBounce: return t < 0.5d ? 0.5d * (1d - OutBounce(1d - 2d * t)) : 0.5d * OutBounce(2d * t - 1d) + 0.5d;
                case Ease.Unset: return -t * (t - 2d);
                default: return t;
            }
        }

        // A decaying sine: u is time relative to the end (In) or start (Out); sign picks growth (1) or decay (-1).
        static double Elastic(double u, double period, double sign)
        {
            double shift = period / 4d;
            return Math.Pow(2d, 10d * sign * u) * Math.Sin((u - shift) * 2d * Math.PI / period);
        }

        static double OutBounce(double t)
        {
            const double k = 7.5625d, d = 2.75d;
            if (t < 1d / d) return k * t * t;
            if (t < 2d / d) { t -= 1.5d / d; return k * t * t + 0.75d; }
            if (t < 2.5d / d) { t -= 2.25d / d; return k * t * t + 0.9375d; }
            t -= 2.625d / d;
            return k * t * t + 0.984375d;
        }
    }
}
