// Stand-in for the UI layout interfaces, LayoutUtility, RectOffset and TextAnchor: what layout groups and
// fitters read from a RectTransform's layout elements.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }

    [Serializable]
    public partial class RectOffset
    {
        public int left, right, top, bottom;

        public RectOffset() { }

        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }

        public int horizontal => left + right;

        public int vertical => top + bottom;
    }
}

namespace UnityEngine.UI
{
    public interface ILayoutElement
    {
        void CalculateLayoutInputHorizontal();
        void CalculateLayoutInputVertical();
        float minWidth { get; }
        float preferredWidth { get; }
        float flexibleWidth { get; }
        float minHeight { get; }
        float preferredHeight { get; }
        float flexibleHeight { get; }
        int layoutPriority { get; }
    }

    public interface ILayoutController
    {
        void SetLayoutHorizontal();
        void SetLayoutVertical();
    }

    public interface ILayoutGroup : ILayoutController { }

    public interface ILayoutSelfController : ILayoutController { }

    public interface ILayoutIgnorer { bool ignoreLayout { get; } }

    public static partial class LayoutUtility
    {
        // The value of the highest-priority enabled layout element that sets one (>= 0); ties take the largest.
        private static float Get(RectTransform rect, Func<ILayoutElement, float> property, float fallback)
        {
            float best = fallback;
            int bestPriority = int.MinValue;
            foreach (var e in rect.GetComponents<ILayoutElement>())
            {
                if (e is Behaviour b && !b.isActiveAndEnabled) continue;
                float v = property(e);
                if (v < 0f) continue;
                if (e.layoutPriority > bestPriority) { best = v; bestPriority = e.layoutPriority; }
                else if (e.layoutPriority == bestPriority && v > best) best = v;
            }
            return best;
        }

        public static float GetMinSize(RectTransform rect, int axis) => axis == 0 ? GetMinWidth(rect) : GetMinHeight(rect);

        public static float GetPreferredSize(RectTransform rect, int axis) => axis == 0 ? GetPreferredWidth(rect) : GetPreferredHeight(rect);

        public static float GetFlexibleSize(RectTransform rect, int axis) => axis == 0 ? GetFlexibleWidth(rect) : GetFlexibleHeight(rect);

        public static float GetMinWidth(RectTransform rect) => Get(rect, e => e.minWidth, 0f);

        public static float GetPreferredWidth(RectTransform rect) => Math.Max(GetMinWidth(rect), Get(rect, e => e.preferredWidth, 0f));

        public static float GetFlexibleWidth(RectTransform rect) => Get(rect, e => e.flexibleWidth, 0f);

        public static float GetMinHeight(RectTransform rect) => Get(rect, e => e.minHeight, 0f);

        public static float GetPreferredHeight(RectTransform rect) => Math.Max(GetMinHeight(rect), Get(rect, e => e.preferredHeight, 0f));

        public static float GetFlexibleHeight(RectTransform rect) => Get(rect, e => e.flexibleHeight, 0f);
    }

    public static partial class LayoutRebuilder
    {
        // Lays out the subtree at layoutRoot now: for each axis, layout inputs bottom-up, then the
        // controllers top-down (fitters on an object before its layout group).
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            if (layoutRoot == null || !layoutRoot.gameObject.activeInHierarchy) return;
            for (int axis = 0; axis < 2; axis++)
            {
                CalculateInputs(layoutRoot, axis);
                SetLayouts(layoutRoot, axis);
            }
        }

        private static IEnumerable<RectTransform> ActiveChildren(RectTransform rt)
        {
            for (int i = 0; i < rt.childCount; i++)
                if (rt.GetChild(i) is RectTransform c && c.gameObject.activeSelf) yield return c;
        }

        private static void CalculateInputs(RectTransform rt, int axis)
        {
            // This descends into every active child. Unity's rebuild stops descending at an object
            // with no enabled layout element, and leaves any layout below it to its own root.
            foreach (var c in ActiveChildren(rt)) CalculateInputs(c, axis);
            foreach (var e in rt.GetComponents<ILayoutElement>())
            {
                if (e is Behaviour b && !b.isActiveAndEnabled) continue;
                if (axis == 0) e.CalculateLayoutInputHorizontal(); else e.CalculateLayoutInputVertical();
            }
        }

        private static void SetLayouts(RectTransform rt, int axis)
        {
            var controllers = new List<ILayoutController>();
            foreach (var c in rt.GetComponents<ILayoutController>())
                if (!(c is Behaviour b) || b.isActiveAndEnabled) controllers.Add(c);
            controllers.Sort((a, b) => (b is ILayoutSelfController).CompareTo(a is ILayoutSelfController));
            foreach (var c in controllers) { if (axis == 0) c.SetLayoutHorizontal(); else c.SetLayoutVertical(); }
            // Children are visited even under an object with no enabled controller. Unity skips
            // such a subtree.
            foreach (var c in ActiveChildren(rt)) SetLayouts(c, axis);
        }

        // Once a frame, a layout component that is the first on its object, with no layout group above it,
        // rebuilds its subtree when the layout inputs there changed since its last rebuild (children added,
        // removed, shown, hidden or resized, texts changed), as Unity rebuilds layouts marked dirty. Moving a
        // child (a tween) does not count, so it is not snapped back.
        internal static void RebuildIfRoot(Behaviour layoutComponent, ref int lastInputs)
        {
            var rt = layoutComponent.transform as RectTransform;
            if (rt == null) return;
            foreach (var c in rt.GetComponents<ILayoutController>())
                if (c is Behaviour b && b.isActiveAndEnabled) { if (b != layoutComponent) return; break; }
            var parent = rt.parent;
            if (parent != null)
                foreach (var g in parent.GetComponents<ILayoutGroup>())
                    if (!(g is Behaviour b) || b.isActiveAndEnabled) return;
            int inputs = Inputs(rt);
            if (inputs == lastInputs) return;
            ForceRebuildLayoutImmediate(rt);
            lastInputs = Inputs(rt);
        }

        private static int Inputs(RectTransform rt)
        {
            var h = new HashCode();
            h.Add(rt.GetInstanceID());
            h.Add(rt.sizeDelta); h.Add(rt.anchorMin); h.Add(rt.anchorMax); h.Add(rt.pivot);
            if (rt.parent is RectTransform p) h.Add(p.rect.size);
            foreach (var e in rt.GetComponents<ILayoutElement>())
            {
                if (e is LayoutGroup || (e is Behaviour b && !b.isActiveAndEnabled)) continue;
                h.Add(e.minWidth); h.Add(e.preferredWidth); h.Add(e.flexibleWidth);
                h.Add(e.minHeight); h.Add(e.preferredHeight); h.Add(e.flexibleHeight);
            }
            foreach (var c in rt.GetComponents<Behaviour>()) if (c is ILayoutElement || c is ILayoutController) h.Add(c.enabled);
            foreach (var g in rt.GetComponents<LayoutGroup>()) h.Add(g.Settings());
            foreach (var f in rt.GetComponents<ContentSizeFitter>()) h.Add(((int)f.horizontalFit, (int)f.verticalFit));
            foreach (var c in ActiveChildren(rt)) h.Add(Inputs(c));
            return h.ToHashCode();
        }
    }
}
