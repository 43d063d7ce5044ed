// Small replacement for the DOTween tween library (DG.Tweening): the ease curves and loop kinds.
// Written from what the game's scripts call; the curves are the usual Penner-style formulas.
using System;

namespace DG.Tweening
{
    public enum Ease
    {
        Unset,
        Linear,
        InSine, OutSine, InOutSine,
        OutQuad,
        InCubic,
        OutExpo,
        OutBounce,
    }

    public enum LoopType
    {
        /// <summary>Each loop starts again from the beginning.</summary>
        Restart,
    }

    internal static class EaseCurves
    {
        private const double HalfPi = Math.PI / 2;

        /// <summary>Eased progress for t in [0, 1]; 0 and 1 map exactly to 0 and 1.</summary>
        public static float Evaluate(Ease ease, float t, Ease fallback)
        {
            if (t <= 0f) return 0f;
            if (t >= 1f) return 1f;
            if (ease == Ease.Unset) ease = fallback;
            return (float)Curve(ease, t);
        }

        private static double Curve(Ease ease, double t)
        {
            switch (ease)
            {
                case Ease.InSine: return 1 - Math.Cos(t * HalfPi);
                case Ease.OutSine: return Math.Sin(t * HalfPi);
                case Ease.InOutSine: return -(Math.Cos(Math.PI * t) - 1) / 2;

                case Ease.OutQuad: return Out(t, 2);
                case Ease.InCubic: return In(t, 3);

                case Ease.OutExpo: return 1 - Math.Pow(2, -10 * t);

                case Ease.OutBounce: return BounceOut(t);

                case Ease.Linear:
                default:
                    return t;
            }
        }

        private static double In(double t, int power) => Math.Pow(t, power);
        private static double Out(double t, int power) => 1 - Math.Pow(1 - t, power);

        private static double BounceOut(double t)
        {
            const double n = 7.5625, d = 2.75;
            if (t < 1 / d) return n * t * t;
            if (t < 2 / d) { t -= 1.5 / d; return n * t * t + 0.75; }
            if (t < 2.5 / d) { t -= 2.25 / d; return n * t * t + 0.9375; }
            t -= 2.625 / d;
            return n * t * t + 0.984375;
        }
    }
}
