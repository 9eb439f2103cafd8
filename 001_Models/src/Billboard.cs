/*
 * Each frame sets the object level at the heading it had at start: the camera's flattened forward
 * vector gives a rotation with zero pitch and roll, and its yaw is then replaced by the stored
 * starting value.
 */
using UnityEngine;


public class Billboard : MonoBehaviour
{
    public Camera mainCamera;

    private float initialYRotation;

    void Start()
    {
        if (mainCamera == null)
        {
            mainCamera = Camera.main;
        }

        // 初期状態のY軸回転値を取得
        initialYRotation = transform.eulerAngles.y;
    }

    void Update()
    {
        if (mainCamera == null)
        {
            Debug.LogError("メインカメラが設定されていません。");
            return;
        }

        Vector3 cameraForward = mainCamera.transform.forward;
        cameraForward.y = 0;

        Quaternion lookRotation = Quaternion.LookRotation(cameraForward);
        Vector3 eulerRotation = lookRotation.eulerAngles;

        // 初期状態のY軸回転値を維持
        eulerRotation.y = initialYRotation;

        // オブジェクトがカメラの方向を向くように回転
        transform.rotation = Quaternion.Euler(eulerRotation);
    }
}
