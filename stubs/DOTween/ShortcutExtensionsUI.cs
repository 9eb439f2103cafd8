// Stand-in for DOTween's UI shortcut extensions on RectTransform and CanvasGroup.
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensionsUI
    {
        /// <summary>
        /// DOTween's anchor shortcuts also take an optional snapping flag that rounds values to
        /// whole numbers; this stub has no such parameter, so no value is ever rounded.
        /// </summary>
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                Vector2 start = target.anchoredPosition;
                return e => target.anchoredPosition = start + (endValue - start) * e;
            });
        }

        /// <summary>Moves only x; y keeps whatever it holds at each step.</summary>
        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                float start = target.anchoredPosition.x;
                return e =>
                {
                    Vector2 p = target.anchoredPosition;
                    p.x = start + (endValue - start) * e;
                    target.anchoredPosition = p;
                };
            });
        }

        /// <summary>Moves only y; x keeps whatever it holds at each step.</summary>
        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                float start = target.anchoredPosition.y;
                return e =>
                {
                    Vector2 p = target.anchoredPosition;
                    p.y = start + (endValue - start) * e;
                    target.anchoredPosition = p;
                };
            });
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                float start = target.alpha;
                return e => target.alpha = start + (endValue - start) * e;
            });
        }
    }
}
