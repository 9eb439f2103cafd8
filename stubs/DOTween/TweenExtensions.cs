// Stand-in for DOTween's TweenSettingsExtensions and TweenExtensions: chained settings and control of a tween.
namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static Tweener SetEase(this Tweener t, Ease ease)
        {
            t.ease = ease;
            return t;
        }

        /// <summary>loops -1 repeats forever.</summary>
        public static Tweener SetLoops(this Tweener t, int loops, LoopType loopType)
        {
            t.loops = loops;
            t.loopType = loopType;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        /// <summary>Called at the end of every loop, the last one included.</summary>
        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onStepComplete = action;
            return t;
        }
    }

    public static class TweenExtensions
    {
        public static bool IsActive(this Tween t)
        {
            return t.active;
        }

        /// <summary>Kills a running tween without completing it; a nested tween is left to its sequence.</summary>
        public static void Kill(this Tween t)
        {
            if (t.parent == null && t.active) DOTween.Stop(t);
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (t.active) t.isPlaying = true;
            return t;
        }
    }
}
