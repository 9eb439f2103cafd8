// Stand-in for Cinemachine's LensSettings: the lens a virtual camera gives the main camera.
namespace Cinemachine
{
    [System.Serializable]
    public partial struct LensSettings
    {
        public float OrthographicSize;
        public float FieldOfView;
        public float NearClipPlane;
        public float FarClipPlane;

        /// <summary>Cinemachine's defaults for a new virtual camera.</summary>
        public static LensSettings Default => new LensSettings
        {
            OrthographicSize = 10f,
            FieldOfView = 40f,
            NearClipPlane = 0.1f,
            FarClipPlane = 5000f,
        };
    }
}
