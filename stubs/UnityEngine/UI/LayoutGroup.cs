// Stand-in for UnityEngine.UI.LayoutGroup, HorizontalLayoutGroup, VerticalLayoutGroup, LayoutElement and
// ContentSizeFitter: children placed in a row or column from the top-left, sizes from their layout elements.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract partial class LayoutGroup : UIBehaviour, ILayoutElement, ILayoutGroup
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        [SerializeField] protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;

        private readonly Vector2[] totals = new Vector2[3]; // min, preferred, flexible; x = width, y = height
        protected readonly List<RectTransform> rectChildren = new List<RectTransform>();

        public RectOffset padding { get => m_Padding; set => m_Padding = value; }

        public TextAnchor childAlignment { get => m_ChildAlignment; set => m_ChildAlignment = value; }

        protected RectTransform rectTransform => (RectTransform)transform;

        public float minWidth => totals[0].x;
        public float preferredWidth => totals[1].x;
        public float flexibleWidth => totals[2].x;
        public float minHeight => totals[0].y;
        public float preferredHeight => totals[1].y;
        public float flexibleHeight => totals[2].y;
        public int layoutPriority => 0;

        // The active children that take part in the layout.
        private void CollectChildren()
        {
            rectChildren.Clear();
            for (int i = 0; i < transform.childCount; i++)
            {
                if (!(transform.GetChild(i) is RectTransform c) || !c.gameObject.activeInHierarchy) continue;
                bool ignored = false;
                foreach (var ig in c.GetComponents<ILayoutIgnorer>())
                    if (ig.ignoreLayout && (!(ig is Behaviour b) || b.isActiveAndEnabled)) ignored = true;
                if (!ignored) rectChildren.Add(c);
            }
        }

        public virtual void CalculateLayoutInputHorizontal() { CollectChildren(); CalculateAxis(0); }

        public virtual void CalculateLayoutInputVertical() { CollectChildren(); CalculateAxis(1); }

        public virtual void SetLayoutHorizontal() => SetAxis(0);

        public virtual void SetLayoutVertical() => SetAxis(1);

        // The group's own settings, so that changing one lays the children out again.
        internal virtual int Settings() => HashCode.Combine(m_Padding.left, m_Padding.right, m_Padding.top, m_Padding.bottom, m_ChildAlignment);

        protected abstract void CalculateAxis(int axis);

        protected abstract void SetAxis(int axis);

        protected void SetTotals(int axis, float min, float preferred, float flexible)
        {
            totals[0] = With(totals[0], axis, min);
            totals[1] = With(totals[1], axis, Math.Max(min, preferred));
            totals[2] = With(totals[2], axis, flexible);
        }

        protected float TotalMin(int axis) => At(totals[0], axis);
        protected float TotalPreferred(int axis) => At(totals[1], axis);
        protected float TotalFlexible(int axis) => At(totals[2], axis);

        protected float Padding(int axis) => axis == 0 ? m_Padding.horizontal : m_Padding.vertical;

        protected float PaddingStart(int axis) => axis == 0 ? m_Padding.left : m_Padding.top;

        // Where the children sit in spare room: 0 = left/top, 0.5 = centre, 1 = right/bottom.
        protected float Alignment(int axis) => axis == 0 ? ((int)m_ChildAlignment % 3) * 0.5f : ((int)m_ChildAlignment / 3) * 0.5f;

        protected static float At(Vector2 v, int axis) => axis == 0 ? v.x : v.y;

        protected static Vector2 With(Vector2 v, int axis, float value) => axis == 0 ? new Vector2(value, v.y) : new Vector2(v.x, value);

        protected static float Size(RectTransform rt, int axis) => axis == 0 ? rt.rect.width : rt.rect.height;

        // Anchors the child to the parent's top-left on the axis and puts its edge pos units from there
        // (rightwards or downwards); sets its size when one is given.
        protected static void SetChild(RectTransform child, int axis, float pos, float? size)
        {
            float edge = axis == 0 ? 0f : 1f;
            child.anchorMin = With(child.anchorMin, axis, edge);
            child.anchorMax = With(child.anchorMax, axis, edge);
            if (size.HasValue) child.sizeDelta = With(child.sizeDelta, axis, size.Value);
            float s = size ?? At(child.sizeDelta, axis);
            child.anchoredPosition = With(child.anchoredPosition, axis, axis == 0 ? pos + s * child.pivot.x : -(pos + s * (1f - child.pivot.y)));
        }

        private int lastInputs;

        protected virtual void LateUpdate() => LayoutRebuilder.RebuildIfRoot(this, ref lastInputs);
    }

    public abstract partial class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] protected float m_Spacing;
        [SerializeField] protected bool m_ChildForceExpandWidth = true;
        [SerializeField] protected bool m_ChildForceExpandHeight = true;
        [SerializeField] protected bool m_ChildControlWidth = true;
        [SerializeField] protected bool m_ChildControlHeight = true;

        public float spacing { get => m_Spacing; set => m_Spacing = value; }
        public bool childForceExpandWidth { get => m_ChildForceExpandWidth; set => m_ChildForceExpandWidth = value; }
        public bool childForceExpandHeight { get => m_ChildForceExpandHeight; set => m_ChildForceExpandHeight = value; }
        public bool childControlWidth { get => m_ChildControlWidth; set => m_ChildControlWidth = value; }
        public bool childControlHeight { get => m_ChildControlHeight; set => m_ChildControlHeight = value; }

        protected abstract bool IsVertical { get; }

        internal override int Settings() => HashCode.Combine(base.Settings(), m_Spacing, m_ChildForceExpandWidth, m_ChildForceExpandHeight, m_ChildControlWidth, m_ChildControlHeight);

        private bool Controls(int axis) => axis == 0 ? m_ChildControlWidth : m_ChildControlHeight;

        private bool Expands(int axis) => axis == 0 ? m_ChildForceExpandWidth : m_ChildForceExpandHeight;

        // A child's min, preferred and flexible size on the axis: from its layout elements when the group
        // controls that size, else its current size.
        private void ChildSizes(RectTransform child, int axis, out float min, out float preferred, out float flexible)
        {
            if (Controls(axis))
            {
                min = LayoutUtility.GetMinSize(child, axis);
                preferred = LayoutUtility.GetPreferredSize(child, axis);
                flexible = LayoutUtility.GetFlexibleSize(child, axis);
            }
            else
            {
                // An uncontrolled child counts with its rect size here; Unity reads its sizeDelta,
                // which differs once the child's anchors are apart on this axis.
                min = preferred = Size(child, axis);
                flexible = 0f;
            }
            if (Expands(axis)) flexible = Math.Max(flexible, 1f);
        }

        private bool Stacks(int axis) => (axis == 1) == IsVertical;

        protected override void CalculateAxis(int axis)
        {
            float min = 0f, preferred = 0f, flexible = 0f;
            foreach (var c in rectChildren)
            {
                ChildSizes(c, axis, out float cMin, out float cPref, out float cFlex);
                if (Stacks(axis)) { min += cMin; preferred += cPref; flexible += cFlex; }
                else { min = Math.Max(min, cMin); preferred = Math.Max(preferred, cPref); flexible = Math.Max(flexible, cFlex); }
            }
            if (Stacks(axis) && rectChildren.Count > 1)
            {
                min += m_Spacing * (rectChildren.Count - 1);
                preferred += m_Spacing * (rectChildren.Count - 1);
            }
            SetTotals(axis, min + Padding(axis), preferred + Padding(axis), flexible);
        }

        protected override void SetAxis(int axis)
        {
            float size = Size(rectTransform, axis);
            float inner = size - Padding(axis);
            float align = Alignment(axis);
            if (!Stacks(axis))
            {
                foreach (var c in rectChildren)
                {
                    ChildSizes(c, axis, out float cMin, out float cPref, out float cFlex);
                    float cell = cFlex > 0f ? Math.Max(cMin, inner) : Math.Max(cMin, Math.Min(inner, cPref));
                    float own = Controls(axis) ? cell : Size(c, axis);
                    SetChild(c, axis, PaddingStart(axis) + (inner - own) * align, Controls(axis) ? cell : (float?)null);
                }
                return;
            }
            // Along the stacking axis: spare room goes to flexible children, or moves the whole row by the
            // alignment; too little room shrinks children from preferred towards min size.
            float totalMin = TotalMin(axis), totalPref = TotalPreferred(axis), totalFlex = TotalFlexible(axis);
            float surplus = size - totalPref;
            float pos = PaddingStart(axis);
            float shrink = 1f;
            if (surplus > 0f && totalFlex <= 0f) pos += surplus * align;
            if (surplus < 0f) shrink = totalPref > totalMin ? Mathf.Clamp01((size - totalMin) / (totalPref - totalMin)) : 0f;
            foreach (var c in rectChildren)
            {
                ChildSizes(c, axis, out float cMin, out float cPref, out float cFlex);
                float cell = surplus >= 0f ? cPref + (totalFlex > 0f ? surplus * cFlex / totalFlex : 0f) : cMin + (cPref - cMin) * shrink;
                if (Controls(axis)) SetChild(c, axis, pos, cell);
                else SetChild(c, axis, pos + (cell - Size(c, axis)) * align, null);
                pos += cell + m_Spacing;
            }
        }
    }

    public partial class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        protected override bool IsVertical => false;
    }

    public partial class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        protected override bool IsVertical => true;
    }

    // Overrides the sizes a layout group reads for this object, or takes it out of the layout.
    [RequireComponent(typeof(RectTransform))]
    public partial class LayoutElement : UIBehaviour, ILayoutElement, ILayoutIgnorer
    {
        public bool ignoreLayout { get; set; }
        public float minWidth { get; set; } = -1f;
        public float minHeight { get; set; } = -1f;
        public float preferredWidth { get; set; } = -1f;
        public float preferredHeight { get; set; } = -1f;
        public float flexibleWidth { get; set; } = -1f;
        public float flexibleHeight { get; set; } = -1f;
        public int layoutPriority { get; set; } = 1;

        public void CalculateLayoutInputHorizontal() { }

        public void CalculateLayoutInputVertical() { }
    }

    // Sizes its own RectTransform to its min or preferred size.
    [RequireComponent(typeof(RectTransform))]
    public partial class ContentSizeFitter : UIBehaviour, ILayoutSelfController
    {
        public enum FitMode { Unconstrained = 0, MinSize = 1, PreferredSize = 2 }

        public FitMode horizontalFit { get; set; } = FitMode.Unconstrained;

        public FitMode verticalFit { get; set; } = FitMode.Unconstrained;

        public void SetLayoutHorizontal() => Fit(0, horizontalFit);

        public void SetLayoutVertical() => Fit(1, verticalFit);

        private void Fit(int axis, FitMode mode)
        {
            if (mode == FitMode.Unconstrained) return;
            var rt = (RectTransform)transform;
            float size = mode == FitMode.MinSize ? LayoutUtility.GetMinSize(rt, axis) : LayoutUtility.GetPreferredSize(rt, axis);
            rt.SetSizeWithCurrentAnchors(axis == 0 ? RectTransform.Axis.Horizontal : RectTransform.Axis.Vertical, size);
        }

        private int lastInputs;

        protected virtual void LateUpdate() => LayoutRebuilder.RebuildIfRoot(this, ref lastInputs);
    }
}
