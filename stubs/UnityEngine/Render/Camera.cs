// Stand-in for UnityEngine.Camera: lens data plus real perspective/orthographic projections at Screen.width x Screen.height (nothing is drawn).
namespace UnityEngine
{
    public partial class Camera : Behaviour
    {
        private float _fieldOfView = 60f;
        private float _nearClipPlane = 0.3f;
        private float _farClipPlane = 1000f;
        private bool _orthographic;
        private float _orthographicSize = 5f;
        private bool _hasAspect;
        private float _aspect;
        private Color _backgroundColor = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);

        /// The first enabled camera, on an active GameObject, tagged "MainCamera"; null if none.
        public static Camera main
        {
            get
            {
                foreach (Camera cam in FindObjectsOfType<Camera>())
                {
                    if (cam != null && cam.enabled && cam.gameObject.activeInHierarchy && cam.gameObject.tag == "MainCamera")
                        return cam;
                }
                return null;
            }
        }

        /// Vertical field of view in degrees (perspective cameras).
        public float fieldOfView
        {
            get => _fieldOfView;
            set => _fieldOfView = Mathf.Clamp(value, 1E-05f, 179f);
        }

        public float nearClipPlane { get => _nearClipPlane; set => _nearClipPlane = value; }
        public float farClipPlane { get => _farClipPlane; set => _farClipPlane = value; }
        public bool orthographic { get => _orthographic; set => _orthographic = value; }

        /// Half the vertical size of the view in world units (orthographic cameras).
        public float orthographicSize { get => _orthographicSize; set => _orthographicSize = value; }

        public Color backgroundColor { get => _backgroundColor; set => _backgroundColor = value; }

        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;

        /// Width / height: the screen's unless set.
        public float aspect
        {
            get => _hasAspect ? _aspect : (Screen.height > 0 ? (float)Screen.width / Screen.height : 1f);
            set { _aspect = value; _hasAspect = true; }
        }

        public void ResetAspect() { _hasAspect = false; }

        /// World to camera space (camera space looks down -z, as in OpenGL); scale is ignored.
        public Matrix4x4 worldToCameraMatrix =>
            Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;

        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (_orthographic)
                {
                    float h = _orthographicSize, w = h * aspect;
                    return Matrix4x4.Ortho(-w, w, -h, h, _nearClipPlane, _farClipPlane);
                }
                return Matrix4x4.Perspective(_fieldOfView, aspect, _nearClipPlane, _farClipPlane);
            }
        }

        /// Screen pixels (x, y) and z = depth in world units in front of the camera.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }

        /// Viewport (0..1 across the screen) and z = depth in world units in front of the camera.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 c = worldToCameraMatrix.MultiplyPoint3x4(position);
            Vector4 clip = projectionMatrix * new Vector4(c.x, c.y, c.z, 1f);
            float w = clip.w != 0f ? clip.w : 1E-30f;
            return new Vector3((clip.x / w + 1f) * 0.5f, (clip.y / w + 1f) * 0.5f, -c.z);
        }

        /// The world point at screen pixel (x, y) and depth z in world units in front of the camera.
        public Vector3 ScreenToWorldPoint(Vector3 position) =>
            ViewportToWorldPoint(new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z));

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Unproject(position, out Vector3 nearPoint, out Vector3 farPoint);
            // Depth grows linearly along the line from the near plane to the far plane.
            float t = (position.z - _nearClipPlane) / (_farClipPlane - _nearClipPlane);
            return Vector3.LerpUnclamped(nearPoint, farPoint, t);
        }

        /// Ray from the near plane through the screen pixel.
        public Ray ScreenPointToRay(Vector3 position) =>
            ViewportPointToRay(new Vector3(position.x / pixelWidth, position.y / pixelHeight, 0f));

        public Ray ViewportPointToRay(Vector3 position)
        {
            Unproject(position, out Vector3 nearPoint, out Vector3 farPoint);
            return new Ray(nearPoint, farPoint - nearPoint);
        }

        /// World points on the near and far planes under a viewport point.
        private void Unproject(Vector3 viewport, out Vector3 nearPoint, out Vector3 farPoint)
        {
            Matrix4x4 inv = (projectionMatrix * worldToCameraMatrix).inverse;
            float nx = viewport.x * 2f - 1f, ny = viewport.y * 2f - 1f;
            nearPoint = inv.MultiplyPoint(new Vector3(nx, ny, -1f));
            farPoint = inv.MultiplyPoint(new Vector3(nx, ny, 1f));
        }
    }
}
