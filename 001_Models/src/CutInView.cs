/*
 * Shows text cut-ins at scene start. Each one creates a bar and a text box; the bar slides in from
 * the right, then the text box drops from the top, both hold, then the bar exits left and the text
 * box exits downward before both are destroyed. Start may launch two cut-ins in the same frame:
 * one chosen by treasure or normal difficulty when DifficultyData was injected, and one when
 * firstMapIn reports a first entry. Both run at the same time with separate objects. Each finished
 * sequence clears IsAnimating and firstMapIn.isFirstMapIn before raising OnCutInEnd.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using VContainer;
using TMPro;


public class CutInView : MonoBehaviour
{
    [SerializeField] private GameObject blackBarPrefab;
    [SerializeField] private GameObject textBoxPrefab;
    [SerializeField] private Transform canvasTransform; // Canvasへの参照
    [SerializeField] private Vector2 blackBarTargetPosition;
    [SerializeField] private Vector2 textBoxTargetPosition;
    /// <summary>
    /// Set in the Inspector; its flag is read in Start and set to false after each finished
    /// sequence.
    /// </summary>
    public FirstMapIn firstMapIn;
    private DifficultyData difficultyData;


    // アニメーション時間を調整可能にする
    [SerializeField] private float slideInDuration = 1f;
    [SerializeField] private float stayDuration = 2f;
    [SerializeField] private float slideOutDuration = 1f;

    public bool IsAnimating { get; private set; }

    public event Action OnCutInStart;
    public event Action OnCutInEnd;

    [Inject]
    public void Construct(DifficultyData difficultyData)
    {
        this.difficultyData = difficultyData;
    }


    /// <summary>
    /// If difficultyData was not injected, the difficulty cut-in is skipped with no log.
    /// </summary>
    void Start()
    {
        if (difficultyData != null)
        {

            if (IsTreasureStage(difficultyData.selectedDifficulty)) 
            {
                PlayCutIn("開錠開始");
            }
            else
            {
                PlayCutIn("校正開始");
            }
        }


        if (firstMapIn != null)
        {
            // This cut-in overlaps the difficulty one started just above, since neither waits for
            // the other.
            if (firstMapIn.isFirstMapIn)
            {
                Debug.Log("マップ入場");

                PlayCutIn("攻略開始！");
            }
            else
            {
                Debug.Log("マップ再開");
            }
        }
        else
        {
            Debug.Log("FirstMapInがNull");
        }
    }

    public bool IsTreasureStage(Enums.DifficultyLevel difficultyLevel)
    {
        // 難易度が100台ならばtrueを返す
        return (int)difficultyLevel / 100 == 1;
    }

    /// <summary>
    /// The sound plays when the call is made, not when the bar arrives.
    /// </summary>
    public void PlayCutIn(string message)
    {
        StartCoroutine(CutInSequence(message));
        AudioManager.Instance.PlaySFX("カード");
    }

    private IEnumerator CutInSequence(string message)
    {
        OnCutInStart?.Invoke();
        IsAnimating = true;

        // ブラックボックスとテキストボックスをインスタンス化
        var blackBar = Instantiate(blackBarPrefab, canvasTransform);
        var textBox = Instantiate(textBoxPrefab, canvasTransform);
        // Searches the text box and its children; if the prefab has no TextMeshProUGUI, text is
        // null and the next line throws.
        var text = textBox.GetComponentInChildren<TextMeshProUGUI>();
        text.text = message;

        // Canvasから座標と画面サイズを取得して計算
        var canvasRectTransform = canvasTransform.GetComponent<RectTransform>();
        var canvasSize = canvasRectTransform.sizeDelta;

        var blackBarRect = blackBar.GetComponent<RectTransform>();
        var textBoxRect = textBox.GetComponent<RectTransform>();

        var blackBarStartPosition = new Vector2(canvasSize.x / 2 + blackBarRect.sizeDelta.x / 2, blackBarTargetPosition.y);
        // The text box keeps its target x and starts above the top edge: with a canvas 1080 high
        // and a box 200 high, y = 540 + 100 = 640.
        var textBoxStartPosition = new Vector2(textBoxTargetPosition.x, canvasSize.y / 2 + textBoxRect.sizeDelta.y / 2);

        // 右から滑り込んでくるアニメーション
        yield return StartCoroutine(SlideAndFadeIn(blackBarRect, blackBarStartPosition, blackBarTargetPosition, slideInDuration));
        yield return StartCoroutine(SlideAndFadeIn(textBoxRect, textBoxStartPosition, textBoxTargetPosition, slideInDuration));

        // 一定時間ブラックボックスを表示する
        yield return new WaitForSeconds(stayDuration);

        // 左へ滑り出していくアニメーション
        var blackBarEndPosition = new Vector2(-canvasSize.x / 2 - blackBarRect.sizeDelta.x / 2, blackBarTargetPosition.y);
        // Below the bottom edge: in the same example, y = -640.
        var textBoxEndPosition = new Vector2(textBoxTargetPosition.x, -canvasSize.y / 2 - textBoxRect.sizeDelta.y / 2);

        // The text box stays fully visible in place while the bar leaves, and only then starts its
        // own exit.
        yield return StartCoroutine(SlideAndFadeOut(blackBarRect, blackBarTargetPosition, blackBarEndPosition, slideOutDuration));
        yield return StartCoroutine(SlideAndFadeOut(textBoxRect, textBoxTargetPosition, textBoxEndPosition, slideOutDuration));

        // クリーンアップ
        Destroy(blackBar);
        Destroy(textBox);

        IsAnimating = false;
        if (firstMapIn != null)
        {
            firstMapIn.isFirstMapIn = false;
        }

        OnCutInEnd?.Invoke();
    }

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

        rectTransform.anchoredPosition = end; // 最終位置を確実に設定
        canvasGroup.alpha = 1f; // 最終アルファ値を確実に設定
    }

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
