/*
 * Controls the camera's vertical FOV: the mouse wheel moves it within a normal range or, while
 * eventFlag is set, within a narrower event range. When Update sees the flag switch, it starts the
 * ChangeFov coroutine toward the new range's maximum, and any wheel input stops that animation.
 * Everything is skipped while the linked canvas is visible.
 */
using UnityEngine;

public class CameraControl : MonoBehaviour
{
    public Camera mainCamera;
    public bool eventFlag = false; // イベントマス発生中はtrueにする

    public float fovMax = 12f; // 通常時の垂直FOVの最大値
    public float fovMin = 8f;  // 通常時の垂直FOVの最小値
    public float zoomSpeed = 2f; // マウスホイールによるズーム速度

    public float eventFovMax = 6f; // イベント時の垂直FOVの最大値
    public float eventFovMin = 4f; // イベント時の垂直FOVの最小値

    public float fovAnimationSpeed = 2f; // FOV変更アニメーションの速度

    private Coroutine fovChangeCoroutine; // コルーチンの参照を保持するフィールド
    public CanvasToggleController canvasToggleController;

    /// <summary>
    /// Updated only when a transition starts, so a switch made during wheel input is handled on the
    /// next frame without scrolling.
    /// </summary>
    public bool previousEventFlag; // 前のフレームのイベントフラグの状態を保持する変数

    void Start()
    {
        // 初期値を (fovMin + fovMax) / 2 に設定
        float initialFov = (fovMax + fovMin) / 2;
        // The defaults give (12 + 8) / 2 = 10.
        mainCamera.fieldOfView = initialFov;

        // 初期化時に前のフレームのイベントフラグの状態を設定
        previousEventFlag = eventFlag;
    }

    void Update()
    {
        // This return also skips the flag check, so a switch made while the canvas is open is
        // animated only after it closes.
        if (canvasToggleController != null && canvasToggleController.IsCanvasVisible())
        {
            // キャンバスが表示されているときはここで処理を終了
            return;
        }

        float scroll = Input.GetAxis("Mouse ScrollWheel");

        if (scroll != 0f)
        {
            // マウスホイールが回転している場合、FOVを直接操作

            // アニメーションの中断
            if (fovChangeCoroutine != null)
            {
                StopCoroutine(fovChangeCoroutine);
                fovChangeCoroutine = null;
            }

            // Positive scroll narrows the FOV: a scroll of 0.1 with zoomSpeed 2 takes 5 to 4.8,
            // and the clamp then holds it between 4 and 6.
            if (eventFlag)
            {
                // イベント時のFOV範囲内にクランプ
                mainCamera.fieldOfView -= scroll * zoomSpeed;
                mainCamera.fieldOfView = Mathf.Clamp(mainCamera.fieldOfView, eventFovMin, eventFovMax);
            }
            else
            {
                // 通常時のFOV範囲内にクランプ
                mainCamera.fieldOfView -= scroll * zoomSpeed;
                mainCamera.fieldOfView = Mathf.Clamp(mainCamera.fieldOfView, fovMin, fovMax);
            }
        }
        else
        {
            // マウスホイールが回転していない場合

            // イベントフラグの状態が変わったかどうかをチェック
            if (eventFlag != previousEventFlag)
            {
                // 前回のアニメーションが実行中であれば中断
                if (fovChangeCoroutine != null)
                {
                    StopCoroutine(fovChangeCoroutine);
                }

                // 目標FOVを設定
                float targetFov = eventFlag ? eventFovMax : fovMax;

                // FOVを目標値まで徐々に変化させる
                fovChangeCoroutine = StartCoroutine(ChangeFov(targetFov));

                // 現在のイベントフラグの状態を保存
                previousEventFlag = eventFlag;
            }
        }
    }

    // FOVを徐々に変化させるコルーチン
    System.Collections.IEnumerator ChangeFov(float targetFov)
    {
        // Each frame closes a share of deltaTime * speed of the gap, about 3% at 60 fps, so the
        // approach slows down and the 0.01 threshold ends it before the final snap.
        while (Mathf.Abs(mainCamera.fieldOfView - targetFov) > 0.01f)
        {
            // マウスホイールが回転している場合はコルーチンを中断
            if (Input.GetAxis("Mouse ScrollWheel") != 0f)
            {
                yield break;
            }

            // FOVを目標値に向かってスムーズに変化（一次補間）
            mainCamera.fieldOfView = Mathf.Lerp(mainCamera.fieldOfView, targetFov, Time.deltaTime * fovAnimationSpeed);

            yield return null;
        }

        // 目標値に到達したら正確に設定
        mainCamera.fieldOfView = targetFov;
    }
}
