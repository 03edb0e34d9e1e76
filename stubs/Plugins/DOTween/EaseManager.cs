// Stands in for DOTween's EaseManager: the easing curves, mapping elapsed time (0..1) to progress.
using System;

namespace DG.Tweening
{
    /// <summary>
    /// Switches on the ease to one closed-form curve; eases without a case, Linear included, return
    /// t.
    /// </summary>
    internal static class EaseManager
    {
        public static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.InSine:
                    return 1f - (float)Math.Cos(t * Math.PI / 2);
                case Ease.OutSine:
                    return (float)Math.Sin(t * Math.PI / 2);
                case Ease.OutQuad:
                    return -t * (t - 2f);
                case Ease.InOutCubic:
                    t *= 2f;
                    if (t < 1f) return 0.5f * t * t * t;
                    t -= 2f;
                    return 0.5f * (t * t * t + 2f);
                case Ease.InOutQuart:
                    t *= 2f;
                    if (t < 1f) return 0.5f * t * t * t * t;
                    t -= 2f;
                    return -0.5f * (t * t * t * t - 2f);
                default:
                    return t;
            }
        }
    }
}
