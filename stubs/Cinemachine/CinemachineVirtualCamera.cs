// Stand-in for Cinemachine's CinemachineVirtualCameraBase and CinemachineVirtualCamera: drives the main camera each LateUpdate.
using System.Collections.Generic;
using UnityEngine;

namespace Cinemachine
{
    /// <summary>
    /// The live virtual camera is the one enabled most recently among those still enabled. Each
    /// LateUpdate it builds a CameraState from its own transform and lens, passes it through the
    /// extensions on its GameObject stage by stage, and applies the result to Camera.main.
    /// </summary>
    public abstract partial class CinemachineVirtualCameraBase : MonoBehaviour
    {
        private static readonly List<CinemachineVirtualCameraBase> enabledCameras = new List<CinemachineVirtualCameraBase>();

        protected virtual void OnEnable()
        {
            enabledCameras.Remove(this);
            enabledCameras.Add(this);
        }

        protected virtual void OnDisable()
        {
            enabledCameras.Remove(this);
        }

        internal bool IsLive
        {
            get
            {
                enabledCameras.RemoveAll(c => c == null);
                return enabledCameras.Count > 0 && enabledCameras[enabledCameras.Count - 1] == this;
            }
        }

        internal abstract LensSettings CurrentLens { get; }

        protected virtual void LateUpdate()
        {
            if (!IsLive) return;
            Camera camera = Camera.main;
            if (camera == null) return;

            var state = new CameraState
            {
                RawPosition = transform.position,
                RawOrientation = transform.rotation,
                Lens = CurrentLens,
            };
            float deltaTime = Time.deltaTime;
            var extensions = GetComponents<CinemachineExtension>();
            foreach (CinemachineCore.Stage stage in new[]
                     { CinemachineCore.Stage.Body, CinemachineCore.Stage.Aim, CinemachineCore.Stage.Noise, CinemachineCore.Stage.Finalize })
            {
                foreach (var extension in extensions)
                {
                    if (extension.enabled) extension.InvokePostPipelineStageCallback(this, stage, ref state, deltaTime);
                }
            }

            camera.transform.position = state.RawPosition;
            camera.transform.rotation = state.RawOrientation;
            camera.orthographicSize = state.Lens.OrthographicSize;
            camera.fieldOfView = state.Lens.FieldOfView;
            camera.nearClipPlane = state.Lens.NearClipPlane;
            camera.farClipPlane = state.Lens.FarClipPlane;
        }
    }

    public partial class CinemachineVirtualCamera : CinemachineVirtualCameraBase
    {
        public LensSettings m_Lens = LensSettings.Default;

        internal override LensSettings CurrentLens => m_Lens;
    }
}
