// Stand-in for UnityEngine.Renderer: enabled flag, materials (copied per renderer on .material/.materials as Unity does) and world bounds; nothing is drawn.
using System;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public partial class Renderer : Component
    {
        // Renderers whose material array already holds their own copies; kept outside the
        // component so a cloned renderer copies again instead of sharing.
        private static readonly ConditionalWeakTable<Renderer, Material[]> OwnInstances = new ConditionalWeakTable<Renderer, Material[]>();

        private bool _enabled = true;
        private Material[] _sharedMaterials = new Material[0];

        public bool enabled { get => _enabled; set => _enabled = value; }

        public Material sharedMaterial
        {
            get => _sharedMaterials.Length > 0 ? _sharedMaterials[0] : null;
            set => SetShared(ReplaceFirst(value));
        }

        public Material[] sharedMaterials
        {
            get => (Material[])_sharedMaterials.Clone();
            set => SetShared(value != null ? (Material[])value.Clone() : new Material[0]);
        }

        /// This renderer's own first material (copied from the shared one on first access).
        public Material material
        {
            get
            {
                MakeOwn();
                return _sharedMaterials.Length > 0 ? _sharedMaterials[0] : null;
            }
            set => SetShared(ReplaceFirst(value));
        }

        /// This renderer's own materials (copied from the shared ones on first access); a new array each call.
        public Material[] materials
        {
            get
            {
                MakeOwn();
                return (Material[])_sharedMaterials.Clone();
            }
            set => SetShared(value != null ? (Material[])value.Clone() : new Material[0]);
        }

        private Material[] ReplaceFirst(Material value)
        {
            var list = _sharedMaterials.Length > 0 ? (Material[])_sharedMaterials.Clone() : new Material[1];
            list[0] = value;
            return list;
        }

        private void SetShared(Material[] list)
        {
            _sharedMaterials = list;
            OwnInstances.Remove(this);
        }

        private void MakeOwn()
        {
            if (OwnInstances.TryGetValue(this, out Material[] own) && ReferenceEquals(own, _sharedMaterials)) return;
            var copies = new Material[_sharedMaterials.Length];
            for (int i = 0; i < copies.Length; i++)
            {
                Material m = _sharedMaterials[i];
                if (m == null) continue;
                copies[i] = new Material(m);
                copies[i].name = m.name.EndsWith(" (Instance)", StringComparison.Ordinal) ? m.name : m.name + " (Instance)";
            }
            _sharedMaterials = copies;
            OwnInstances.AddOrUpdate(this, copies);
        }

        /// World-space axis-aligned bounds of what the renderer shows.
        public Bounds bounds
        {
            get
            {
                Bounds? local = GetLocalBounds();
                return local.HasValue
                    ? Collider.TransformBounds(transform.localToWorldMatrix, local.Value)
                    : new Bounds(transform.position, Vector3.zero);
            }
        }

        /// Bounds in the object's local space, or null when there is nothing to show.
        protected virtual Bounds? GetLocalBounds() => null;
    }

    /// Shows the mesh of the MeshFilter on the same GameObject.
    public partial class MeshRenderer : Renderer
    {
        protected override Bounds? GetLocalBounds()
        {
            MeshFilter filter = GetComponent<MeshFilter>();
            Mesh mesh = filter != null ? filter.sharedMesh : null;
            return mesh != null ? mesh.bounds : (Bounds?)null;
        }
    }

    /// Stand-in for UnityEngine.SpriteRenderer: a sprite with a tint colour.
    public partial class SpriteRenderer : Renderer
    {
        private Sprite _sprite;
        private Color _color = Color.white;

        public Sprite sprite { get => _sprite; set => _sprite = value; }
        public Color color { get => _color; set => _color = value; }

        protected override Bounds? GetLocalBounds() => _sprite != null ? _sprite.bounds : (Bounds?)null;
    }

    /// Stand-in for UnityEngine.LineRenderer: a list of points.
    public partial class LineRenderer : Renderer
    {
        private Vector3[] _positions = new Vector3[0];

        /// Growing keeps the existing points and adds zero points.
        public int positionCount
        {
            get => _positions.Length;
            set
            {
                var p = new Vector3[Math.Max(0, value)];
                Array.Copy(_positions, p, Math.Min(p.Length, _positions.Length));
                _positions = p;
            }
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= _positions.Length)
                throw new ArgumentOutOfRangeException(nameof(index), "Index out of bounds (positionCount is " + _positions.Length + ").");
            var p = (Vector3[])_positions.Clone();
            p[index] = position;
            _positions = p;
        }

        public Vector3 GetPosition(int index)
        {
            if (index < 0 || index >= _positions.Length)
                throw new ArgumentOutOfRangeException(nameof(index), "Index out of bounds (positionCount is " + _positions.Length + ").");
            return _positions[index];
        }

        /// Sets the first min(positions.Length, positionCount) points.
        public void SetPositions(Vector3[] positions)
        {
            var p = (Vector3[])_positions.Clone();
            Array.Copy(positions, p, Math.Min(p.Length, positions.Length));
            _positions = p;
        }

        /// Copies up to positions.Length points into the array; returns how many were copied.
        public int GetPositions(Vector3[] positions)
        {
            int n = Math.Min(positions.Length, _positions.Length);
            Array.Copy(_positions, positions, n);
            return n;
        }
    }
}
