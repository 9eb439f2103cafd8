// Stand-in for UnityEngine.MeshFilter: holds the mesh a MeshRenderer shows; .mesh gives the filter its own copy as Unity's does.
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public sealed partial class MeshFilter : Component
    {
        // Which filter owns which mesh instance; kept outside the component so a cloned filter
        // makes its own copy again.
        private static readonly ConditionalWeakTable<MeshFilter, Mesh> OwnInstance = new ConditionalWeakTable<MeshFilter, Mesh>();

        private Mesh _sharedMesh;

        public Mesh sharedMesh
        {
            get => _sharedMesh;
            set { _sharedMesh = value; OwnInstance.Remove(this); }
        }

        /// This filter's own mesh: the shared mesh is copied on first access, unless it was set through .mesh.
        public Mesh mesh
        {
            get
            {
                if (_sharedMesh == null) return null;
                if (OwnInstance.TryGetValue(this, out Mesh own) && ReferenceEquals(own, _sharedMesh)) return _sharedMesh;
                Mesh copy = _sharedMesh.Copy();
                _sharedMesh = copy;
                OwnInstance.AddOrUpdate(this, copy);
                return copy;
            }
            set
            {
                _sharedMesh = value;
                OwnInstance.Remove(this);
                if (value != null) OwnInstance.Add(this, value);
            }
        }
    }
}
