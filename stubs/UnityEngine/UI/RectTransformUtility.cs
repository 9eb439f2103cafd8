// Stand-in for UnityEngine.RectTransformUtility: screen points to rect-local points. With a null camera (screen
// space overlay) world units are screen pixels; with a camera the point is the ray's hit on the rect's plane.

namespace UnityEngine
{
    public static partial class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 world = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
            if (cam != null)
            {
                var ray = cam.ScreenPointToRay(screenPoint);
                localPoint = Vector2.zero;
                if (!new Plane(rect.rotation * Vector3.back, rect.position).Raycast(ray, out float enter)) return false;
                world = ray.GetPoint(enter);
            }
            var p = rect.InverseTransformPoint(world);
            localPoint = new Vector2(p.x, p.y);
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
            => RectangleContainsScreenPoint(rect, screenPoint, null);

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
            => ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out var local) && rect.rect.Contains(local);
    }
}
