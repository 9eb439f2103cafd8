/*
 * Rescales its own sprite every frame so that one unit at pixelsPerUnit covers one screen pixel of
 * the camera. This keeps the sprite at pixel size when the screen size or the orthographic size
 * changes.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class PixelPerfectSprite : MonoBehaviour
{
    public Camera mainCamera; // メインカメラの参照
    public float pixelsPerUnit = 100f; // Unity内のピクセル単価
    private SpriteRenderer spriteRenderer;

    void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();

        // メインカメラが設定されていなければ、メインカメラを自動で取得
        if (mainCamera == null)
        {
            mainCamera = Camera.main;
        }

        // スプライトのスケールを調整
        UpdateSpriteScale();
    }

    void Update()
    {
        // フレームごとに更新する（スクリーンサイズ変更に対応）
        UpdateSpriteScale();
    }

    // スプライトのスケールを更新
    void UpdateSpriteScale()
    {
        // 現在のカメラの表示幅と画面幅に基づいてスプライトのサイズを計算
        float orthoSize = mainCamera.orthographicSize; // カメラのサイズ
        float screenWidth = Screen.width; // 現在の画面の幅
        // World units covered by one screen pixel: a size of 5, an aspect of 16/9 and a width of
        // 1920 give 2 × 5 × 1.778 / 1920 ≈ 0.00926.
        float pixelSize = 2f * orthoSize * mainCamera.aspect / screenWidth; // 1ピクセルあたりのサイズ
        
        float desiredPixelSize = 1f / pixelsPerUnit; // 設定したピクセル単位あたりのサイズ
        // This equals pixelSize × pixelsPerUnit. With the numbers above and 100 per unit, the
        // scale is about 0.926.
        float scale = pixelSize / desiredPixelSize;

        // スプライトのスケールを調整
        transform.localScale = new Vector3(scale, scale, 1f);
    }
}
