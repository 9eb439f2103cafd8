// Stand-in for UnityEngine.Collider, BoxCollider and MeshCollider: shapes that rays can hit (no simulation).
using System;

namespace UnityEngine
{
    public abstract partial class Collider : Component
    {
        private bool _enabled = true;
        private bool _isTrigger;

        public bool enabled { get => _enabled; set => _enabled = value; }
        public bool isTrigger { get => _isTrigger; set => _isTrigger = value; }

        /// World-space axis-aligned bounds of the shape.
        public abstract Bounds bounds { get; }

        /// Casts the ray against this collider alone (its enabled state is not checked, as in Unity's).
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            if (!RaycastShape(ray, maxDistance, out float distance, out Vector3 normal)) return false;
            hitInfo.distance = distance;
            hitInfo.point = ray.GetPoint(distance);
            hitInfo.normal = normal;
            hitInfo.collider = this;
            return true;
        }

        /// Nearest hit of the ray (origin outside the shape) within maxDistance.
        protected abstract bool RaycastShape(Ray ray, float maxDistance, out float distance, out Vector3 normal);

        /// World AABB of a local box through a matrix.
        internal static Bounds TransformBounds(Matrix4x4 m, Bounds local)
        {
            Vector3 c = m.MultiplyPoint3x4(local.center);
            Vector3 e = local.extents;
            var ext = new Vector3(
                Math.Abs(m.m00) * e.x + Math.Abs(m.m01) * e.y + Math.Abs(m.m02) * e.z,
                Math.Abs(m.m10) * e.x + Math.Abs(m.m11) * e.y + Math.Abs(m.m12) * e.z,
                Math.Abs(m.m20) * e.x + Math.Abs(m.m21) * e.y + Math.Abs(m.m22) * e.z);
            return new Bounds(c, ext * 2f);
        }
    }

    /// An oriented box: center and size in the object's local space.
    public partial class BoxCollider : Collider
    {
        private Vector3 _center = Vector3.zero;
        private Vector3 _size = Vector3.one;

        public Vector3 center { get => _center; set => _center = value; }
        public Vector3 size { get => _size; set => _size = value; }

        public override Bounds bounds => TransformBounds(transform.localToWorldMatrix, new Bounds(_center, _size));

        protected override bool RaycastShape(Ray ray, float maxDistance, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            Matrix4x4 toWorld = transform.localToWorldMatrix;
            Matrix4x4 toLocal = toWorld.inverse;
            Vector3 o = toLocal.MultiplyPoint3x4(ray.origin);
            Vector3 d = toLocal.MultiplyVector(ray.direction);
            var box = new Bounds(_center, _size);
            if (box.Contains(o)) return false; // rays starting inside a collider do not hit it
            if (!box.IntersectRay(new Ray(o, d), out float localT)) return false;
            Vector3 localHit = o + d.normalized * localT;
            Vector3 worldHit = toWorld.MultiplyPoint3x4(localHit);
            distance = Vector3.Distance(ray.origin, worldHit);
            if (distance > maxDistance) return false;
            // The face whose slab was entered last gives the normal.
            Vector3 rel = localHit - _center, ext = box.extents;
            int axis = 0;
            float best = -1f;
            for (int i = 0; i < 3; i++)
            {
                float f = ext[i] > 0f ? Math.Abs(rel[i]) / ext[i] : 1f;
                if (f > best) { best = f; axis = i; }
            }
            Vector3 n = Vector3.zero;
            n[axis] = rel[axis] >= 0f ? 1f : -1f;
            normal = toLocal.transpose.MultiplyVector(n).normalized;
            return true;
        }
    }

    /// A collider of mesh triangles. Rays hit the front faces only (clockwise winding seen from
    /// the ray), as Unity's default; a convex one is hit from both sides.
    public partial class MeshCollider : Collider
    {
        private Mesh _sharedMesh;
        private bool _convex;

        public Mesh sharedMesh { get => _sharedMesh; set => _sharedMesh = value; }
        public bool convex { get => _convex; set => _convex = value; }

        public override Bounds bounds =>
            _sharedMesh != null
                ? TransformBounds(transform.localToWorldMatrix, _sharedMesh.bounds)
                : new Bounds(transform.position, Vector3.zero);

        protected override bool RaycastShape(Ray ray, float maxDistance, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            if (_sharedMesh == null) return false;
            Vector3[] verts = _sharedMesh.vertices;
            int[] tris = _sharedMesh.triangles;
            Matrix4x4 m = transform.localToWorldMatrix;
            var world = new Vector3[verts.Length];
            for (int i = 0; i < verts.Length; i++) world[i] = m.MultiplyPoint3x4(verts[i]);
            bool found = false;
            float best = maxDistance;
            for (int i = 0; i + 2 < tris.Length; i += 3)
            {
                Vector3 a = world[tris[i]], b = world[tris[i + 1]], c = world[tris[i + 2]];
                if (RayTriangle(ray, a, b, c, !_convex, out float t) && t <= best)
                {
                    best = t;
                    found = true;
                    normal = Vector3.Cross(b - a, c - a).normalized;
                }
            }
            if (found)
            {
                distance = best;
                if (Vector3.Dot(normal, ray.direction) > 0f) normal = -normal;
            }
            return found;
        }

        /// Moeller-Trumbore; with cullBack, only triangles whose front (Cross(b-a, c-a)) faces the ray.
        private static bool RayTriangle(Ray ray, Vector3 a, Vector3 b, Vector3 c, bool cullBack, out float t)
        {
            t = 0f;
            Vector3 e1 = b - a, e2 = c - a;
            Vector3 d = ray.direction;
            if (cullBack && Vector3.Dot(Vector3.Cross(e1, e2), d) >= 0f) return false;
            Vector3 p = Vector3.Cross(d, e2);
            float det = Vector3.Dot(e1, p);
            if (Math.Abs(det) < 1E-12f) return false;
            float inv = 1f / det;
            Vector3 s = ray.origin - a;
            float u = Vector3.Dot(s, p) * inv;
            if (u < 0f || u > 1f) return false;
            Vector3 q = Vector3.Cross(s, e1);
            float v = Vector3.Dot(d, q) * inv;
            if (v < 0f || u + v > 1f) return false;
            t = Vector3.Dot(e2, q) * inv;
            return t >= 0f;
        }
    }

    /// Stand-in for UnityEngine.Collider2D: 2D physics is not simulated; the shape is kept as data.
    public abstract partial class Collider2D : Behaviour
    {
        private Vector2 _offset;
        public Vector2 offset { get => _offset; set => _offset = value; }
    }

    /// Stand-in for UnityEngine.BoxCollider2D: a box size kept as data.
    public partial class BoxCollider2D : Collider2D
    {
        private Vector2 _size = Vector2.one;
        public Vector2 size { get => _size; set => _size = value; }
    }
}
