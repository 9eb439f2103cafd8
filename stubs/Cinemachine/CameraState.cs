// Stand-in for Cinemachine's CameraState and CinemachineCore.Stage: the camera result passed down the pipeline.
using UnityEngine;

namespace Cinemachine
{
    public partial struct CameraState
    {
        public Vector3 RawPosition;
        public Quaternion RawOrientation;
        public LensSettings Lens;
    }

    public static partial class CinemachineCore
    {
        public enum Stage
        {
            Body,
            Aim,
            Noise,
            Finalize,
        }
    }
}
