/*
 * Switches the main camera to orthographic for an event and sizes it from the target sprite's
 * pixels-per-unit and vertical scale. HandleOnEventStart caches the SpriteRenderer, adjusts at
 * once, and sets shouldAdjustCamera so Update adjusts once more on the next frame.
 * HandleOnEventEnd only returns the camera to perspective and leaves the size unchanged.
 */
using UnityEngine;

public class PixelPerfectCameraAdjuster : MonoBehaviour
{
    public Camera mainCamera; // カメラの参照
    public GameObject targetObject; // スプライトが含まれる表示オブジェクト
    public float zoomMultiplier = 1.0f; // ズームの調整用倍率
    public bool shouldAdjustCamera = false; // カメラ調整トリガー

    private SpriteRenderer spriteRenderer;

    public void HandleOnEventStart()
    {
        mainCamera.orthographic = true; 
        if (targetObject != null)
        {
            // targetObject からスプライトレンダラーを取得
            spriteRenderer = targetObject.GetComponent<SpriteRenderer>();
        }
        else
        {
            // With no target, spriteRenderer keeps any earlier value, or stays null so that the
            // adjustment logs an error and returns.
            Debug.Log("ターゲットが取れていない");
        }
        shouldAdjustCamera = true;
        AdjustCameraSizeForPixelPerfect();
    }

    public void HandleOnEventEnd()
    {
        mainCamera.orthographic = false; 
    }

    // カメラのオルソグラフィックサイズを調整してドットのピクセル感を保つ
    private void AdjustCameraSizeForPixelPerfect()
    {
        // The renderer must also have a sprite, because the next step reads that sprite's
        // pixelsPerUnit.
        if (spriteRenderer == null || mainCamera == null)
        {
            Debug.LogError("スプライトレンダラーまたはカメラが見つかりません。");
            return;
        }

        // スプライトのピクセルパーフェクトサイズを取得
        float pixelsPerUnit = spriteRenderer.sprite.pixelsPerUnit;

        // スプライトのスケール (キャラクターの倍率)
        Vector3 scale = spriteRenderer.transform.localScale;

        // ピクセルパーフェクトに基づいてオルソグラフィックサイズを計算
        float pixelPerfectOrthographicSize = (Screen.height / (pixelsPerUnit * scale.y * 2)) * zoomMultiplier;

        // A 1080-pixel-high screen, 16 pixels per unit and a y scale of 2 give 1080 / (16 × 2 × 2)
        // = 16.875, which is then multiplied by zoomMultiplier.
        mainCamera.orthographicSize = pixelPerfectOrthographicSize;

        // デバッグログ
        Debug.LogError($"カメラサイズをピクセルパーフェクトに調整しました: {pixelPerfectOrthographicSize} with zoom multiplier: {zoomMultiplier}");
    }

    // 調整トリガーが立っている場合にカメラサイズを調整する
    void Update()
    {
        if (shouldAdjustCamera)
        {
            AdjustCameraSizeForPixelPerfect();
            // The flag clears after one run, so later frames leave the size alone until
            // HandleOnEventStart sets it again.
            shouldAdjustCamera = false; // 調整後にフラグをリセット
        }
    }
}
