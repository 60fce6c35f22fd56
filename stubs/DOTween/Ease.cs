// Replacement for DOTween's Ease enum, its easing functions and DOVirtual.EasedValue (DOTween): the standard easing curves on t in 0..1.
using System;

namespace DG.Tweening
{
    /// <summary>Easing curves. Unset means the default ease (OutQuad for tweeners, Linear for sequences).</summary>
    public enum Ease
    {
        /// <summary>
        /// DOTween's own enum goes on after InOutBounce with Flash, InFlash, OutFlash, InOutFlash
        /// and internal entries; this stub stops at InOutBounce.
        /// </summary>
        Unset,
        Linear,
        InSine,
        OutSine,
        InOutSine,
        InQuad,
        OutQuad,
        InOutQuad,
        InCubic,
        OutCubic,
        InOutCubic,
        InQuart,
        OutQuart,
        InOutQuart,
        InQuint,
        OutQuint,
        InOutQuint,
        InExpo,
        OutExpo,
        InOutExpo,
        InCirc,
        OutCirc,
        InOutCirc,
        InElastic,
        OutElastic,
        InOutElastic,
        InBack,
        OutBack,
        InOutBack,
        InBounce,
        OutBounce,
        InOutBounce
    }

    /// <summary>Evaluates an Ease at a normalized time t (0 at the start, 1 at the end).</summary>
    internal static class EaseManager
    {
        /// <summary>
        /// Overshoot and period are fixed in this stub. DOTween's EaseManager.Evaluate takes
        /// overshootOrAmplitude and period as arguments, and DOVirtual.EasedValue has overloads
        /// that pass them.
        /// </summary>
        const float Overshoot = 1.70158f;
        const float Period = 0.3f;
        const float PiOver2 = (float)(Math.PI / 2);
        const float TwoPi = (float)(Math.PI * 2);

        /// <summary>
        /// Takes a normalized t in this stub. DOTween's EaseManager.Evaluate instead takes elapsed
        /// time, duration and the ease parameters.
        /// </summary>
        public static float Evaluate(Ease ease, float t)
        {
            if (t <= 0f) t = 0f;
            if (t >= 1f) t = 1f;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - (float)Math.Cos(t * PiOver2);
                case Ease.OutSine: return (float)Math.Sin(t * PiOver2);
                case Ease.InOutSine: return -0.5f * ((float)Math.Cos(Math.PI * t) - 1f);
                case Ease.Unset:
                case Ease.OutQuad: return -t * (t - 2f);
                case Ease.InQuad: return t * t;
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : -2f * t * t + 4f * t - 1f;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: { var u = t - 1f; return u * u * u + 1f; }
                case Ease.InOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - Pow(-2f * t + 2f, 3) / 2f;
                case Ease.InQuart: return t * t * t * t;
                case Ease.OutQuart: return 1f - Pow(1f - t, 4);
                case Ease.InOutQuart: return t < 0.5f ? 8f * t * t * t * t : 1f - Pow(-2f * t + 2f, 4) / 2f;
                case Ease.InQuint: return t * t * t * t * t;
                case Ease.OutQuint: return 1f - Pow(1f - t, 5);
                case Ease.InOutQuint: return t < 0.5f ? 16f * t * t * t * t * t : 1f - Pow(-2f * t + 2f, 5) / 2f;
                case Ease.InExpo: return t == 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1f));
                case Ease.OutExpo: return t == 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
                case Ease.InOutExpo:
                    if (t == 0f) return 0f;
                    if (t == 1f) return 1f;
                    return t < 0.5f ? (float)Math.Pow(2, 20 * t - 10) / 2f : (2f - (float)Math.Pow(2, -20 * t + 10)) / 2f;
                case Ease.InCirc: return 1f - (float)Math.Sqrt(1f - t * t);
                case Ease.OutCirc: { var u = t - 1f; return (float)Math.Sqrt(1f - u * u); }
                case Ease.InOutCirc:
                    return t < 0.5f
                        ? (1f - (float)Math.Sqrt(1f - 4f * t * t)) / 2f
                        : ((float)Math.Sqrt(1f - Pow(-2f * t + 2f, 2)) + 1f) / 2f;
                case Ease.InElastic:
                {
                    if (t == 0f || t == 1f) return t;
                    var s = Period / 4f;
                    var u = t - 1f;
                    return -((float)Math.Pow(2, 10 * u) * (float)Math.Sin((u - s) * TwoPi / Period));
                }
                case Ease.OutElastic:
                {
                    if (t == 0f || t == 1f) return t;
                    var s = Period / 4f;
                    return (float)Math.Pow(2, -10 * t) * (float)Math.Sin((t - s) * TwoPi / Period) + 1f;
                }
                case Ease.InOutElastic:
                {
                    if (t == 0f || t == 1f) return t;
                    var p = Period * 1.5f;
                    var s = p / 4f;
                    var u = t * 2f - 1f;
                    if (u < 0f)
                        return -0.5f * (float)Math.Pow(2, 10 * u) * (float)Math.Sin((u - s) * TwoPi / p);
                    return (float)Math.Pow(2, -10 * u) * (float)Math.Sin((u - s) * TwoPi / p) * 0.5f + 1f;
                }
                case Ease.InBack: return t * t * ((Overshoot + 1f) * t - Overshoot);
                case Ease.OutBack: { var u = t - 1f; return u * u * ((Overshoot + 1f) * u + Overshoot) + 1f; }
                case Ease.InOutBack:
                {
                    var s = Overshoot * 1.525f;
                    var u = t * 2f;
                    if (u < 1f) return 0.5f * (u * u * ((s + 1f) * u - s));
                    u -= 2f;
                    return 0.5f * (u * u * ((s + 1f) * u + s) + 2f);
                }
                case Ease.InBounce: return 1f - OutBounce(1f - t);
                case Ease.OutBounce: return OutBounce(t);
                case Ease.InOutBounce: return t < 0.5f ? (1f - OutBounce(1f - 2f * t)) / 2f : OutBounce(2f * t - 1f) / 2f + 0.5f;
                default: return -t * (t - 2f);
            }
        }

        static float Pow(float f, int p)
        {
            float r = 1f;
            for (int i = 0; i < p; i++) r *= f;
            return r;
        }

        static float OutBounce(float t)
        {
            if (t < 1f / 2.75f) return 7.5625f * t * t;
            if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
            if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
            t -= 2.625f / 2.75f;
            return 7.5625f * t * t + 0.984375f;
        }
    }

    /// <summary>Tween-free helpers.</summary>
    public static class DOVirtual
    {
        /// <summary>The value between from and to at lifetimePercentage (0..1) along the given ease.</summary>
        public static float EasedValue(float from, float to, float lifetimePercentage, Ease easeType)
        {
            return from + (to - from) * EaseManager.Evaluate(easeType, lifetimePercentage);
        }
    }
}
