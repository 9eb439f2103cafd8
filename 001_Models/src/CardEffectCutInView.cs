/*
 * Plays a one-shot banner for a card effect. It creates the bar prefab under the canvas and gives
 * it a sprite loaded from Resources by the effect type's name. The bar slides in from past the
 * right edge while fading in, holds, then slides out past the left edge while fading out and is
 * destroyed. OnCutInStart and OnCutInEnd bracket the sequence, and IsAnimating is true between
 * them. Calls are not queued: each PlayCutIn starts its own coroutine with its own bar, and
 * whichever finishes first sets IsAnimating back to false.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CardEffectCutInView : MonoBehaviour
{
    [SerializeField] private GameObject blackBarPrefab;
    [SerializeField] private Transform canvasTransform; // Canvasへの参照
    /// <summary>
    /// Anchored position where the bar rests during the hold; its y is reused for the start and end
    /// positions, so the bar only moves horizontally.
    /// </summary>
    [SerializeField] private Vector2 blackBarTargetPosition;

    // 調整可能なアニメーション時間
    [SerializeField] private float slideInDuration = 0.5f;
    [SerializeField] private float stayDuration = 1.5f;
    [SerializeField] private float slideOutDuration = 0.5f;

    public bool IsAnimating { get; private set; }

    public event Action OnCutInStart;
    public event Action OnCutInEnd;

    /// <summary>
    /// Returns at once; the sequence runs over later frames on this component, so disabling or
    /// destroying it mid-sequence stops the coroutine before the bar is destroyed and before
    /// OnCutInEnd is raised.
    /// </summary>
    public void PlayCutIn(CardEffect cardEffect)
    {
        StartCoroutine(CutInSequence(cardEffect));
    }

    private IEnumerator CutInSequence(CardEffect cardEffect)
    {
        // The start event fires before IsAnimating is set, so start handlers still read false.
        OnCutInStart?.Invoke();
        IsAnimating = true;

        // ブラックボックスをインスタンス化
        var blackBar = Instantiate(blackBarPrefab, canvasTransform);

        // effectTypeに応じたスプライトを選択
        var image = blackBar.GetComponent<Image>();
        if (image != null)
        {
            // Uses the string form of EffectType, so the sprite asset under Resources/Sprites must
            // be named exactly like it.
            var spritePath = $"Sprites/{cardEffect.EffectType}";
            var sprite = Resources.Load<Sprite>(spritePath);
            if (sprite != null)
            {
                image.sprite = sprite;
            }
            else
            {
                // The bar is still shown, with whatever sprite the prefab already had.
                Debug.LogWarning($"Sprite for {cardEffect.EffectType} not found in Resources/Sprites.");
            }
        }
        else
        {
            Debug.LogError("blackBarPrefab に Image コンポーネントがありません。");
        }

        // Canvasから座標と画面サイズを取得して計算
        var canvasRectTransform = canvasTransform.GetComponent<RectTransform>();
        // Half of this size is used as the distance from the centre to an edge, which assumes the
        // bar is anchored at the canvas centre.
        var canvasSize = canvasRectTransform.sizeDelta;

        var blackBarRect = blackBar.GetComponent<RectTransform>();
        // Starts fully off the right edge: with a canvas 1920 wide and a bar 800 wide, x = 960 +
        // 400 = 1360.
        var blackBarStartPosition = new Vector2(canvasSize.x / 2 + blackBarRect.sizeDelta.x / 2, blackBarTargetPosition.y);

        // 右から滑り込んでくるアニメーション
        yield return StartCoroutine(SlideAndFadeIn(blackBarRect, blackBarStartPosition, blackBarTargetPosition, slideInDuration));

        // 一定時間ブラックボックスを表示する
        yield return new WaitForSeconds(stayDuration);

        // 左へ滑り出していくアニメーション
        var blackBarEndPosition = new Vector2(-canvasSize.x / 2 - blackBarRect.sizeDelta.x / 2, blackBarTargetPosition.y);
        // Mirror of the start: in the same example the bar ends at x = -1360, fully off the left
        // edge.
        yield return StartCoroutine(SlideAndFadeOut(blackBarRect, blackBarTargetPosition, blackBarEndPosition, slideOutDuration));

        // クリーンアップ
        Destroy(blackBar);

        // Cleared before OnCutInEnd so that end handlers already see the view as idle.
        IsAnimating = false;
        OnCutInEnd?.Invoke();
    }

    /// <summary>
    /// Moves and fades together on one clamped progress value t = elapsed / duration. For example,
    /// with a 0.5 s duration and a 0.1 s frame, t is 0.2 after the first frame: the bar is 20% of
    /// the way to end with alpha 0.2. An existing CanvasGroup is reused, otherwise one is added.
    /// </summary>
    private IEnumerator SlideAndFadeIn(RectTransform rectTransform, Vector2 start, Vector2 end, float duration)
    {
        var elapsedTime = 0f;
        var canvasGroup = rectTransform.GetComponent<CanvasGroup>();
        if (canvasGroup == null)
        {
            canvasGroup = rectTransform.gameObject.AddComponent<CanvasGroup>();
        }
        canvasGroup.alpha = 0f; // 初期状態を透明に設定
        rectTransform.anchoredPosition = start; // 初期位置をstartに設定

        while (elapsedTime < duration)
        {
            elapsedTime += Time.deltaTime;
            var t = Mathf.Clamp01(elapsedTime / duration);
            rectTransform.anchoredPosition = Vector2.Lerp(start, end, t); // 位置を補間
            canvasGroup.alpha = t; // フェードイン
            yield return null;
        }

        // Also covers a zero or negative duration, where the loop never runs and the item snaps
        // straight to end at full opacity.
        rectTransform.anchoredPosition = end; // 最終位置を確実に設定
        canvasGroup.alpha = 1f; // 最終アルファ値を確実に設定
    }

    /// <summary>
    /// Same timing as SlideAndFadeIn but alpha runs from 1 down to 1 - t, ending at 0 at the end
    /// position.
    /// </summary>
    private IEnumerator SlideAndFadeOut(RectTransform rectTransform, Vector2 start, Vector2 end, float duration)
    {
        var elapsedTime = 0f;
        var canvasGroup = rectTransform.GetComponent<CanvasGroup>();
        if (canvasGroup == null)
        {
            canvasGroup = rectTransform.gameObject.AddComponent<CanvasGroup>();
        }
        canvasGroup.alpha = 1f; // 初期状態を不透明に設定
        rectTransform.anchoredPosition = start; // 初期位置をstartに設定

        while (elapsedTime < duration)
        {
            elapsedTime += Time.deltaTime;
            var t = Mathf.Clamp01(elapsedTime / duration);
            rectTransform.anchoredPosition = Vector2.Lerp(start, end, t); // 位置を補間
            canvasGroup.alpha = 1f - t; // フェードアウト
            yield return null;
        }

        rectTransform.anchoredPosition = end; // 最終位置を確実に設定
        canvasGroup.alpha = 0f; // 最終アルファ値を確実に設定
    }
}
