/*
 * Slides a RectTransform panel between its authored position and a spot one scaled panel-height
 * down, using DOTween for the animated moves. Start records the on-screen position and snaps the
 * panel off screen. ToggleCanvas then alternates between the two, raising OnCanvasShow or
 * OnCanvasHide, playing a sound and flipping isCanvasVisible, which other scripts read directly or
 * through IsCanvasVisible.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class CanvasToggleController : MonoBehaviour
{
    public RectTransform canvasPanel; // キャンバスパネル（回転させたいキャンバスのRectTransform）
    public bool isCanvasVisible; // キャンバスが完全に表示されている状態かどうか
    public float animationDuration = 0.5f; // アニメーション時間

    private Vector2 onScreenPosition; // 完全に表示されているときのポジション
    private Vector2 offScreenPosition; // 画面外のポジション

    public event Action OnCanvasShow; // 画面を開くときのイベント
    public event Action OnCanvasHide; // 画面を閉じるときのイベント

    void Start()
    {
        if (canvasPanel == null)
        {
            Debug.LogError("Canvas panel is not assigned.");
            return;
        }

        // 完全に表示されているときのポジションを設定
        onScreenPosition = canvasPanel.anchoredPosition;

        // 画面外に隠れた位置を計算（Y方向に画面外）
        float canvasHeight = canvasPanel.rect.height * canvasPanel.localScale.y;
        // Example: a height of 400 at scale 1 gives y = -400 with the current x kept. The y is an
        // absolute anchored value, not an offset from the on-screen y.
        offScreenPosition = new Vector2(canvasPanel.anchoredPosition.x, -canvasHeight); // 真下に隠す

        // 初期状態は画面外に隠れた位置
        MoveCanvasOffScreen(false);
        isCanvasVisible = false;
    }

    // Canvasのトグル操作
    public void ToggleCanvas()
    {
        if (isCanvasVisible)
        {
            MoveCanvasOffScreen(true); // Canvasを画面外に隠す
            OnCanvasHide?.Invoke(); // 画面を閉じることを通知
        }
        else
        {
            MoveCanvasOnScreen(true); // Canvasを画面内に表示
            OnCanvasShow?.Invoke(); // 画面を開くことを通知
        }

        AudioManager.Instance.PlaySFX("カード");
        // The flag flips as soon as the tween starts, so it reports the target state rather than
        // whether the animation has finished.
        isCanvasVisible = !isCanvasVisible;
    }

    // 画面外に隠すアニメーション
    private void MoveCanvasOffScreen(bool animate)
    {
        if (animate)
        {
            canvasPanel.DOAnchorPos(offScreenPosition, animationDuration).SetEase(Ease.OutCubic);
        }
        else
        {
            canvasPanel.anchoredPosition = offScreenPosition;
        }
    }

    // 画面内に表示するアニメーション
    private void MoveCanvasOnScreen(bool animate)
    {
        if (animate)
        {
            canvasPanel.DOAnchorPos(onScreenPosition, animationDuration).SetEase(Ease.OutCubic);
        }
        else
        {
            canvasPanel.anchoredPosition = onScreenPosition;
        }
    }

    // Canvasの現在の状態を取得
    public bool IsCanvasVisible()
    {
        return isCanvasVisible;
    }
}
