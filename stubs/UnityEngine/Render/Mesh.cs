// Stand-in for UnityEngine.Mesh: vertex, normal and triangle data with Unity's copy-on-get arrays, bounds and normal recalculation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed partial class Mesh : Object
    {
        private Vector3[] _vertices = new Vector3[0];
        private Vector3[] _normals = new Vector3[0];
        private int[] _triangles = new int[0];
        private Bounds _bounds;

        public Mesh() { }

        /// A copy of the vertex positions; assigning copies them in and recalculates the bounds.
        public Vector3[] vertices
        {
            get => (Vector3[])_vertices.Clone();
            set
            {
                _vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0];
                if (_normals.Length != _vertices.Length) _normals = new Vector3[0];
                RecalculateBounds();
            }
        }

        public int vertexCount => _vertices.Length;

        /// A copy of the per-vertex normals (empty until set or recalculated).
        public Vector3[] normals
        {
            get => (Vector3[])_normals.Clone();
            set
            {
                if (value != null && value.Length != 0 && value.Length != _vertices.Length)
                {
                    Debug.LogError("Mesh.normals is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
                    return;
                }
                _normals = value != null ? (Vector3[])value.Clone() : new Vector3[0];
            }
        }

        /// A copy of the triangle indices, three per triangle.
        public int[] triangles
        {
            get => (int[])_triangles.Clone();
            set => SetTrianglesChecked(value ?? new int[0]);
        }

        public Bounds bounds { get => _bounds; set => _bounds = value; }

        public void SetVertices(List<Vector3> inVertices) { vertices = inVertices.ToArray(); }

        public void SetTriangles(List<int> inTriangles, int submesh) { SetTriangles(inTriangles.ToArray(), submesh); }

        public void SetTriangles(int[] inTriangles, int submesh)
        {
            if (submesh != 0) throw new ArgumentException("Only submesh 0 is kept by this stand-in.", nameof(submesh));
            SetTrianglesChecked(inTriangles);
        }

        private void SetTrianglesChecked(int[] value)
        {
            if (value.Length % 3 != 0)
            {
                Debug.LogError("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3.");
                return;
            }
            foreach (int i in value)
            {
                if (i < 0 || i >= _vertices.Length)
                {
                    Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices.");
                    return;
                }
            }
            _triangles = (int[])value.Clone();
        }

        public void Clear()
        {
            _vertices = new Vector3[0];
            _normals = new Vector3[0];
            _triangles = new int[0];
            _bounds = default;
        }

        public void RecalculateBounds()
        {
            if (_vertices.Length == 0) { _bounds = default; return; }
            var b = new Bounds(_vertices[0], Vector3.zero);
            for (int i = 1; i < _vertices.Length; i++) b.Encapsulate(_vertices[i]);
            _bounds = b;
        }

        /// Each vertex normal is the normalised sum of the (area-weighted) front normals
        /// Cross(b - a, c - a) of the triangles that use it.
        public void RecalculateNormals()
        {
            var n = new Vector3[_vertices.Length];
            for (int i = 0; i + 2 < _triangles.Length; i += 3)
            {
                int ia = _triangles[i], ib = _triangles[i + 1], ic = _triangles[i + 2];
                Vector3 face = Vector3.Cross(_vertices[ib] - _vertices[ia], _vertices[ic] - _vertices[ia]);
                n[ia] += face; n[ib] += face; n[ic] += face;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            _normals = n;
        }

        /// A copy of this mesh's data (used where Unity instantiates a mesh).
        internal Mesh Copy()
        {
            var m = new Mesh
            {
                _vertices = (Vector3[])_vertices.Clone(),
                _normals = (Vector3[])_normals.Clone(),
                _triangles = (int[])_triangles.Clone(),
                _bounds = _bounds,
            };
            m.name = name + " Instance";
            return m;
        }
    }
}
