// Stand-in for UnityEngine.UI.ScrollRect: normalized scroll positions worked out from the content rect against
// the viewport rect (0 = bottom/left, 1 = top/right); drags and wheel turns move the content within bounds.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public partial class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
    {
        [SerializeField] private RectTransform m_Content;
        [SerializeField] private RectTransform m_Viewport;
        [SerializeField] private bool m_Horizontal = true;
        [SerializeField] private bool m_Vertical = true;
        [SerializeField] private float m_ScrollSensitivity = 1f;

        public RectTransform content { get => m_Content; set => m_Content = value; }

        public RectTransform viewport { get => m_Viewport; set => m_Viewport = value; }

        public bool horizontal { get => m_Horizontal; set => m_Horizontal = value; }

        public bool vertical { get => m_Vertical; set => m_Vertical = value; }

        public float scrollSensitivity { get => m_ScrollSensitivity; set => m_ScrollSensitivity = value; }

        public float horizontalNormalizedPosition { get => GetNormalized(0); set => SetNormalized(0, value); }

        public float verticalNormalizedPosition { get => GetNormalized(1); set => SetNormalized(1, value); }

        private RectTransform ViewRect => m_Viewport != null ? m_Viewport : (RectTransform)transform;

        // The content's rect in the view's local space.
        private Rect ContentBounds()
        {
            var corners = new Vector3[4];
            m_Content.GetWorldCorners(corners);
            var view = ViewRect;
            Vector2 min = new Vector2(float.MaxValue, float.MaxValue), max = new Vector2(float.MinValue, float.MinValue);
            foreach (var c in corners)
            {
                var p = view.InverseTransformPoint(c);
                min = new Vector2(System.Math.Min(min.x, p.x), System.Math.Min(min.y, p.y));
                max = new Vector2(System.Math.Max(max.x, p.x), System.Math.Max(max.y, p.y));
            }
            return new Rect(min, max - min);
        }

        private static float Min(Rect r, int axis) => axis == 0 ? r.xMin : r.yMin;
        private static float Max(Rect r, int axis) => axis == 0 ? r.xMax : r.yMax;
        private static float Size(Rect r, int axis) => axis == 0 ? r.width : r.height;

        private float GetNormalized(int axis)
        {
            if (m_Content == null) return 0f;
            Rect cb = ContentBounds(), vb = ViewRect.rect;
            float hidden = Size(cb, axis) - Size(vb, axis);
            if (hidden <= 0f) return Min(vb, axis) > Min(cb, axis) ? 1f : 0f;
            return (Min(vb, axis) - Min(cb, axis)) / hidden;
        }

        private void SetNormalized(int axis, float value)
        {
            if (m_Content == null) return;
            Rect cb = ContentBounds(), vb = ViewRect.rect;
            float hidden = Size(cb, axis) - Size(vb, axis);
            float wantedMin = Min(vb, axis) - value * hidden;
            float delta = wantedMin - Min(cb, axis);
            if (System.Math.Abs(delta) > 0.01f) MoveContent(axis == 0 ? new Vector2(delta, 0f) : new Vector2(0f, delta));
        }

        // Moves the content by a vector given in the view's local space.
        private void MoveContent(Vector2 viewDelta)
        {
            var view = ViewRect;
            var parent = m_Content.parent;
            Vector3 a = view.TransformPoint(Vector3.zero), b = view.TransformPoint(new Vector3(viewDelta.x, viewDelta.y, 0f));
            if (parent != null) { a = parent.InverseTransformPoint(a); b = parent.InverseTransformPoint(b); }
            m_Content.anchoredPosition += new Vector2(b.x - a.x, b.y - a.y);
        }

        // Moves the content by a screen-space delta along the enabled axes, then keeps it within bounds:
        // a content larger than the view keeps covering it, a smaller one rests at the top and left.
        private void ScrollBy(Vector2 screenDelta)
        {
            if (m_Content == null) return;
            var view = ViewRect;
            Vector3 origin = view.InverseTransformPoint(Vector3.zero), moved = view.InverseTransformPoint(new Vector3(screenDelta.x, screenDelta.y, 0f));
            var d = new Vector2(m_Horizontal ? moved.x - origin.x : 0f, m_Vertical ? moved.y - origin.y : 0f);
            MoveContent(d);
            Rect cb = ContentBounds(), vb = view.rect;
            var fix = new Vector2(m_Horizontal ? Offset(cb, vb, 0) : 0f, m_Vertical ? Offset(cb, vb, 1) : 0f);
            if (fix != Vector2.zero) MoveContent(fix);
        }

        private static float Offset(Rect cb, Rect vb, int axis)
        {
            if (Size(cb, axis) <= Size(vb, axis)) return axis == 1 ? Max(vb, 1) - Max(cb, 1) : Min(vb, 0) - Min(cb, 0);
            if (Min(cb, axis) > Min(vb, axis)) return Min(vb, axis) - Min(cb, axis);
            if (Max(cb, axis) < Max(vb, axis)) return Max(vb, axis) - Max(cb, axis);
            return 0f;
        }

        private bool CanScroll(PointerEventData e) => IsActive() && e.button == PointerEventData.InputButton.Left;

        public virtual void OnBeginDrag(PointerEventData eventData) { }

        /// <summary>
        /// The content moves and is clamped at once. By default, Unity's elastic movement lets a
        /// drag pull the content past the edge and then springs it back. Unity also keeps it
        /// gliding with inertia after release. Neither happens here.
        /// </summary>
        public virtual void OnDrag(PointerEventData eventData) { if (CanScroll(eventData)) ScrollBy(eventData.delta); }

        public virtual void OnEndDrag(PointerEventData eventData) { }

        // A wheel turn up (positive y) shows the part above, so the content moves down.
        public virtual void OnScroll(PointerEventData eventData)
        {
            // Unity turns a wheel along a disabled axis into movement along the only enabled one.
            // Here that part is zeroed, so a vertical wheel does not move a view that scrolls only
            // horizontally.
            if (!IsActive()) return;
            var s = eventData.scrollDelta * m_ScrollSensitivity;
            ScrollBy(new Vector2(s.x, -s.y));
        }
    }
}
