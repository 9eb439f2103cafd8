// Stand-in for UnityEngine.Plane: a plane given by its unit normal and signed distance (Dot(normal, p) + distance = 0).
using System;

namespace UnityEngine
{
    public partial struct Plane
    {
        Vector3 _normal;
        float _distance;

        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            _normal = inNormal.normalized;
            _distance = -Vector3.Dot(_normal, inPoint);
        }

        public Vector3 normal
        {
            get => _normal;
            set => _normal = value;
        }

        public float distance
        {
            get => _distance;
            set => _distance = value;
        }

        public float GetDistanceToPoint(Vector3 point) => Vector3.Dot(_normal, point) + _distance;

        public Vector3 ClosestPointOnPlane(Vector3 point) => point - _normal * GetDistanceToPoint(point);

        /// Where the ray meets the plane; false (enter = 0) when parallel, or with a negative enter
        /// when the plane is behind the ray.
        public bool Raycast(Ray ray, out float enter)
        {
            float vdot = Vector3.Dot(ray.direction, _normal);
            float ndot = -Vector3.Dot(ray.origin, _normal) - _distance;
            if (Math.Abs(vdot) < 1E-12f)
            {
                enter = 0f;
                return false;
            }
            enter = ndot / vdot;
            return enter > 0f;
        }
    }
}
