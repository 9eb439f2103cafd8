// Stand-in for UnityEngine.UI.GridLayoutGroup: children in cells of cellSize, left to right then top to bottom
// from the upper-left corner, as many columns as fit the width unless a column or row count is fixed.
using System;

namespace UnityEngine.UI
{
    public partial class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint { Flexible = 0, FixedColumnCount = 1, FixedRowCount = 2 }

        [SerializeField] private Vector2 m_CellSize = new Vector2(100f, 100f);
        [SerializeField] private Vector2 m_Spacing = Vector2.zero;
        [SerializeField] private Constraint m_Constraint = Constraint.Flexible;
        [SerializeField] private int m_ConstraintCount = 2;

        public Vector2 cellSize { get => m_CellSize; set => m_CellSize = value; }
        public Vector2 spacing { get => m_Spacing; set => m_Spacing = value; }
        public Constraint constraint { get => m_Constraint; set => m_Constraint = value; }
        public int constraintCount { get => m_ConstraintCount; set => m_ConstraintCount = Math.Max(1, value); }

        private int Count => rectChildren.Count;

        internal override int Settings() => HashCode.Combine(base.Settings(), m_CellSize, m_Spacing, m_Constraint, m_ConstraintCount);

        // Columns for a given width of the rect.
        private int Columns(float width)
        {
            if (Count == 0) return 1;
            int cols = m_Constraint switch
            {
                Constraint.FixedColumnCount => m_ConstraintCount,
                Constraint.FixedRowCount => (Count + m_ConstraintCount - 1) / m_ConstraintCount,
                _ => (int)Math.Floor((width - m_Padding.horizontal + At(m_Spacing, 0) + 0.001f) / (m_CellSize.x + m_Spacing.x)),
            };
            return Math.Max(1, Math.Min(cols, Count));
        }

        private float Span(int cells, int axis) => cells <= 0 ? 0f : cells * At(m_CellSize, axis) + (cells - 1) * At(m_Spacing, axis);

        protected override void CalculateAxis(int axis)
        {
            if (axis == 0)
            {
                // A fixed column count is capped at the number of children here, so five columns
                // holding three children measure three cells wide. Unity's grid measures the full
                // constraint count even when there are fewer children.
                int minCols = m_Constraint == Constraint.Flexible ? 1 : Columns(0f);
                int prefCols = m_Constraint == Constraint.Flexible ? (int)Math.Ceiling(Math.Sqrt(Count)) : minCols;
                SetTotals(0, Span(Math.Min(minCols, Count), 0) + Padding(0), Span(prefCols, 0) + Padding(0), -1f);
            }
            else
            {
                int cols = Columns(Size(rectTransform, 0));
                int rows = (Count + cols - 1) / cols;
                float h = Span(rows, 1) + Padding(1);
                SetTotals(1, h, h, -1f);
            }
        }

        protected override void SetAxis(int axis)
        {
            int cols = Columns(Size(rectTransform, 0));
            int rows = Math.Max(1, (Count + cols - 1) / cols);
            int cells = axis == 0 ? cols : rows;
            float inner = Size(rectTransform, axis) - Padding(axis);
            float start = PaddingStart(axis) + (inner - Span(cells, axis)) * Alignment(axis);
            for (int i = 0; i < Count; i++)
            {
                int index = axis == 0 ? i % cols : i / cols;
                SetChild(rectChildren[i], axis, start + index * (At(m_CellSize, axis) + At(m_Spacing, axis)), At(m_CellSize, axis));
            }
        }
    }
}
