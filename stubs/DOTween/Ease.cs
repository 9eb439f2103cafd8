// Stand-in for DOTween's Ease and LoopType enums and the easing curves the game names.
using System;

namespace DG.Tweening
{
    public enum Ease
    {
        Linear,
        OutQuad,
        InOutQuad,
        OutSine,
        OutCubic,
        OutBack,
    }

    public enum LoopType
    {
        Restart,
        Yoyo,
    }

    internal static class EaseFunctions
    {
        private const float BackOvershoot = 1.70158f;

        /// <summary>Maps a time fraction 0..1 to a value fraction (OutBack overshoots past 1).</summary>
        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.OutQuad:
                    return -t * (t - 2f);
                case Ease.InOutQuad:
                    return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
                case Ease.OutSine:
                    return (float)Math.Sin(t * Math.PI / 2.0);
                case Ease.OutCubic:
                {
                    float u = t - 1f;
                    return u * u * u + 1f;
                }
                case Ease.OutBack:
                {
                    float u = t - 1f;
                    return u * u * ((BackOvershoot + 1f) * u + BackOvershoot) + 1f;
                }
                default:
                    return t;
            }
        }
    }
}
