// Stand-in for DOTween's shortcut extensions on Transform, Material and Component.
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                Vector3 start = target.localPosition;
                return e => target.localPosition = start + (endValue - start) * e;
            });
        }

        /// <summary>Moves only x; the other axes keep whatever they hold at each step.</summary>
        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                float start = target.localPosition.x;
                return e =>
                {
                    Vector3 p = target.localPosition;
                    p.x = start + (endValue - start) * e;
                    target.localPosition = p;
                };
            });
        }

        /// <summary>Moves only y; the other axes keep whatever they hold at each step.</summary>
        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                float start = target.localPosition.y;
                return e =>
                {
                    Vector3 p = target.localPosition;
                    p.y = start + (endValue - start) * e;
                    target.localPosition = p;
                };
            });
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                Vector3 start = target.localScale;
                return e => target.localScale = start + (endValue - start) * e;
            });
        }

        /// <summary>Fades the alpha of the material's main colour.</summary>
        public static Tweener DOFade(this Material target, float endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                float start = target.color.a;
                return e =>
                {
                    Color c = target.color;
                    c.a = start + (endValue - start) * e;
                    target.color = c;
                };
            });
        }

        /// <summary>Kills the running tweens whose target is this component (not those of its material or children).</summary>
        public static int DOKill(this Component target)
        {
            return DOTween.Kill(target);
        }
    }
}
