// Stand-in for HOTween's ease equations: maps a time fraction 0..1 to a progress fraction for each EaseType the game names.
using System;

namespace Holoville.HOTween
{
    internal static class EaseCurve
    {
        const float Back = 1.70158f;

        /// <summary>
        /// Takes a fraction of the duration and returns a fraction of the change, where HOTween's
        /// ease equations take elapsed time, start value, change and duration and return the value
        /// itself.
        /// </summary>
        internal static float Evaluate(EaseType p_ease, float t)
        {
            if (t <= 0f) return 0f;
            if (t >= 1f) return 1f;
            float u;
            switch (p_ease)
            {
                case EaseType.EaseInQuad: return t * t;
                case EaseType.EaseOutQuad: u = 1f - t; return 1f - u * u;
                case EaseType.EaseInCubic: return t * t * t;
                case EaseType.EaseOutCubic: u = 1f - t; return 1f - u * u * u;
                case EaseType.EaseInOutCubic:
                    if (t < 0.5f) return 4f * t * t * t;
                    u = 2f - 2f * t;
                    return 1f - u * u * u / 2f;
                case EaseType.EaseInQuint: return t * t * t * t * t;
                case EaseType.EaseInCirc: return 1f - (float)Math.Sqrt(1f - t * t);
                case EaseType.EaseOutCirc: u = t - 1f; return (float)Math.Sqrt(1f - u * u);
                case EaseType.EaseInBack: return t * t * ((Back + 1f) * t - Back);
                case EaseType.EaseOutBack: u = t - 1f; return 1f + u * u * ((Back + 1f) * u + Back);
                case EaseType.EaseInOutBack:
                    {
                        const float s = Back * 1.525f;
                        if (t < 0.5f)
                        {
                            u = 2f * t;
                            return u * u * ((s + 1f) * u - s) / 2f;
                        }
                        u = 2f * t - 2f;
                        return (u * u * ((s + 1f) * u + s) + 2f) / 2f;
                    }
                case EaseType.EaseOutBounce: return Bounce(t);
                default: return t;
            }
        }

        static float Bounce(float t)
        {
            const float n = 7.5625f, d = 2.75f;
            if (t < 1f / d) return n * t * t;
            if (t < 2f / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
            if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
            t -= 2.625f / d;
            return n * t * t + 0.984375f;
        }
    }
}
