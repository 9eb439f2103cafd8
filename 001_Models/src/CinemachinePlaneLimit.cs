/*
 * Cinemachine extension that, after the Body stage, moves the camera's raw position to the nearest
 * point on a plane given by a point and a normal, pinning the camera to that plane.
 */
using Cinemachine;
using UnityEngine;

public class CinemachinePlaneLimit : CinemachineExtension
{
    [SerializeField]
    private Vector3 _planePosition = Vector3.up;
    [SerializeField]
    private Vector3 _planeNormal = Vector3.up;

    protected override void PostPipelineStageCallback(
        CinemachineVirtualCameraBase vcam,
        CinemachineCore.Stage stage, ref CameraState state, float deltaTime)
    {
        if (stage != CinemachineCore.Stage.Body)
            return;

        var plane = new Plane(_planeNormal, _planePosition);
        var position = state.RawPosition;
        position = plane.ClosestPointOnPlane(position);
        state.RawPosition = position;
    }
}
