// Stand-in for UnityEngine.Physics: ray casts against the scene's active, enabled colliders (nearest hit wins).
namespace UnityEngine
{
    public static partial class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) =>
            Raycast(ray, out hitInfo, float.PositiveInfinity);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            bool found = false;
            foreach (Collider collider in Object.FindObjectsOfType<Collider>())
            {
                if (collider == null || !collider.enabled || !collider.gameObject.activeInHierarchy) continue;
                if (collider.Raycast(ray, out RaycastHit hit, maxDistance) && (!found || hit.distance < hitInfo.distance))
                {
                    hitInfo = hit;
                    found = true;
                }
            }
            return found;
        }

        /// The GameObject whose collider is under the mouse as Camera.main sees it (for OnMouseOver), or null.
        public static GameObject PickUnderMouse()
        {
            Camera cam = Camera.main;
            if (cam == null) return null;
            Ray ray = cam.ScreenPointToRay(Input.mousePosition);
            return Raycast(ray, out RaycastHit hit, cam.farClipPlane - cam.nearClipPlane) ? hit.collider.gameObject : null;
        }
    }

    /// Stand-in for UnityEngine.RaycastHit: where a ray met a collider.
    public partial struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
    }
}
