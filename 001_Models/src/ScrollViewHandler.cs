/*
 * Shows a list of lines in a ScrollRect, either the titles for a difficulty or the player's
 * inventory items. It places a background strip behind each line, leaves every other strip
 * transparent, and scrolls the list upward on its own in a loop. Callers load content with
 * LoadTitles or LoadInventoryItems, then call StartScrolling, and call ResetScrolling to stop and
 * return to the top. Pointer enter and exit pause and resume the automatic scroll, and the mouse
 * wheel moves it by hand. Every frame, Update copies the content's anchored position to the strip
 * container so the strips move with the text.
 */
using Enums;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScrollViewHandler : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IScrollHandler
{
    public ScrollRect scrollRect; // ScrollRectコンポーネント
    public TextMeshProUGUI titlesText; // タイトルを表示するTextMeshProUGUIコンポーネント
    public RectTransform content; // Contentのサイズを取得するRectTransform
    public RectTransform backgroundContainer; // 背景の親となるRectTransform
    public GameObject linePrefab; // 背景のプレハブ
    public WorldListBank worldListBank; // WorldListBankの参照
    public PlayerInventory playerInventory; // PlayerInventoryの参照

    public float scrollSpeed = 20f; // スクロール速度
    public float waitTime = 2f; // 次のスクロールまでの待ち時間
    /// <summary>
    /// False only while the pointer is over this object; the scroll coroutine keeps running but
    /// skips movement while it is false.
    /// </summary>
    private bool isScrolling = true; // スクロールを一時停止するフラグ

    private List<string> titlesList = new List<string>(); // タイトルのリスト

    /// <summary>
    /// Upper bound for wheel scrolling only; the automatic scroll does not read it.
    /// </summary>
    public float maxScrollPosition = 1; // スクロールの最大位置

    /// <summary>
    /// At most one scroll loop is kept running; the handle lets StartScrolling and ResetScrolling
    /// stop it.
    /// </summary>
    private Coroutine scrollCoroutine; // スクロールのコルーチン

    /// <summary>
    /// Lower bound for wheel scrolling only.
    /// </summary>
    public float minScrollPosition = 0; // スクロールの最小位置

    void Start()
    {
        if (scrollRect == null)
        {
            Debug.LogError("ScrollRect is not assigned.");
        }

        if (titlesText == null)
        {
            Debug.LogError("Titles text is not assigned.");
        }

        if (content == null)
        {
            Debug.LogError("Content is not assigned.");
        }

        if (backgroundContainer == null)
        {
            Debug.LogError("Background container is not assigned.");
        }

        if (linePrefab == null)
        {
            Debug.LogError("Line prefab is not assigned.");
        }

        if (worldListBank == null)
        {
            Debug.LogError("WorldListBank is not assigned.");
        }

        // 背景の親のサイズをスクロールビュー全体のサイズに合わせる
        backgroundContainer.offsetMin = new Vector2(0, backgroundContainer.offsetMin.y);
        // Zero horizontal offsets put the container's left and right edges on its anchors, while
        // its vertical offsets stay unchanged.
        backgroundContainer.offsetMax = new Vector2(0, backgroundContainer.offsetMax.y);
    }

    void Update()
    {
        // 背景の親のRectTransformをスクロールビューのContentのRectTransformに基づいて更新
        backgroundContainer.anchoredPosition = content.anchoredPosition;
    }

    public void LoadTitles(DifficultyLevel difficultyLevel)
    {
        // WorldListBankから指定された難易度のタイトルを取得
        List<WorldListBank.Difficulty> difficultyList = worldListBank.GetDifficultyList(difficultyLevel);
        // An empty difficulty list leaves titlesList empty, and then the text and strips from the
        // previous load are cleared.
        titlesList.Clear();
        // Each Difficulty entry adds its titles string as one line.
        foreach (var difficulty in difficultyList)
        {
            titlesList.Add(difficulty.titles);
        }

        // タイトルテキストを表示
        titlesText.text = string.Empty;
        if (titlesList.Count > 0)
        {
            UpdateTitlesText(addNumbers: true);
            UpdateLinePrefabs();
        }
        else
        {
            ClearLinePrefabs();
        }
    }

    public void LoadInventoryItems()
    {
        // プレイヤーのインベントリから全アイテムを取得
        if (playerInventory == null)
        {
            Debug.LogError("PlayerInventory is not assigned.");
            return;
        }

        titlesList.Clear();
        Debug.Log("Player Inventory Contents:");
        // Items with a quantity of 0 or less are skipped; "Potion" with quantity 3 becomes "Potion
        // ×3", and with quantity 1 just "Potion".
        foreach (var item in playerInventory.inventory)
        {
            if (item.quantity > 0)
            {
                if (item.quantity > 1)
                {
                    titlesList.Add($"{item.name} ×{item.quantity}");
                    Debug.Log($"{item.name} ×{item.quantity}");
                }
                else
                {
                    titlesList.Add(item.name);
                    Debug.Log(item.name);
                }
            }
        }

        // タイトルテキストを表示
        titlesText.text = string.Empty;
        if (titlesList.Count > 0)
        {
            UpdateTitlesText(addNumbers: false);
            UpdateLinePrefabs();
        }
        else
        {
            ClearLinePrefabs();
        }
    }

    private void UpdateTitlesText(bool addNumbers)
    {
        titlesText.text = "";
        for (int i = 0; i < titlesList.Count; i++)
        {
            string titleLine;
            if (addNumbers)
            {
                // TextMeshPro alpha tags dim the number and restore full opacity for the title;
                // for example, i=0 with "Foo" gives "<alpha=#44>1.<alpha=#FF>Foo".
                titleLine = $"<alpha=#44>{i + 1}.<alpha=#FF>{titlesList[i]}";
            }
            else
            {
                titleLine = $"<alpha=#FF>{titlesList[i]}";
            }
            // Every line, including the last, ends with a newline.
            titlesText.text += titleLine + "\n";
        }
        // テキストの更新を強制的に行う
        titlesText.ForceMeshUpdate();
    }

    /// <summary>
    /// Keeps one strip child per loaded line, then places each strip at the vertical middle of its
    /// laid-out text line. The text mesh must be current first, or textInfo would still describe
    /// the old text.
    /// </summary>
    public void UpdateLinePrefabs()
    {
        // テキストの更新を強制的に行う
        titlesText.ForceMeshUpdate();

        // TMP_TextInfoを取得して各行の情報を取り出す
        TMP_TextInfo textInfo = titlesText.textInfo;

        // 背景の数を調整
        int currentChildCount = backgroundContainer.childCount;
        // Only this many strips are positioned; with 5 titles and 7 laid-out lines, the first 5
        // lines get strips.
        int requiredLineCount = Mathf.Min(titlesList.Count, textInfo.lineCount);

        // 必要な背景の数を追加
        for (int i = currentChildCount; i < titlesList.Count; i++)
        {
            GameObject line = Instantiate(linePrefab, backgroundContainer);
            RectTransform lineRect = line.GetComponent<RectTransform>();
            lineRect.sizeDelta = new Vector2(backgroundContainer.rect.width, titlesText.fontSize * 1.5f); // テキストのフォントサイズに基づいて高さを調整
            lineRect.pivot = new Vector2(0.5f, 0.5f);
        }

        // 余分な背景の数を削除
        for (int i = currentChildCount - 1; i >= titlesList.Count; i--)
        {
            Destroy(backgroundContainer.GetChild(i).gameObject);
        }

        // 各行のバウンディングボックスの高さを取得して設定
        for (int i = 0; i < requiredLineCount; i++)
        {
            TMP_LineInfo lineInfo = textInfo.lineInfo[i];

            // 行の高さを取得
            float lineHeight = titlesText.fontSize * 1.5f; // テキストのフォントサイズに基づいて高さを調整
            // Example: ascender 10 and descender -30 place the strip centre at y = -10 in the
            // text's local space.
            float middleY = (lineInfo.ascender + lineInfo.descender) / 2; // 行の中心位置を計算

            RectTransform lineRect = backgroundContainer.GetChild(i).GetComponent<RectTransform>();

            // 行の中心位置を設定
            lineRect.anchoredPosition = new Vector2(0, middleY);

            // 行の高さを設定
            lineRect.sizeDelta = new Vector2(backgroundContainer.rect.width, lineHeight);

            // 背景の色を設定
            Image lineImage = lineRect.GetComponent<Image>();
            // Index 0, the first line, keeps its colour and each following line alternates, giving
            // striped rows.
            if (i % 2 == 0)
            {
                // 偶数行は元のアルファ値を維持
                Color color = lineImage.color;
                lineImage.color = new Color(color.r, color.g, color.b, color.a);
            }
            else
            {
                // 奇数行は透明
                Color color = lineImage.color;
                lineImage.color = new Color(color.r, color.g, color.b, 0);
            }
        }
    }

    /// <summary>
    /// Used when a load yields no lines, so no strips from an earlier load remain.
    /// </summary>
    private void ClearLinePrefabs()
    {
        // 全ての背景プレハブを削除
        for (int i = backgroundContainer.childCount - 1; i >= 0; i--)
        {
            Destroy(backgroundContainer.GetChild(i).gameObject);
        }
    }

    public void StartScrolling()
    {
        // Stopping the previous loop prevents two coroutines from moving the same ScrollRect.
        if (scrollCoroutine != null)
        {
            StopCoroutine(scrollCoroutine);
        }
        scrollCoroutine = StartCoroutine(AutoScrollText());
    }

    public void ResetScrolling()
    {
        if (scrollCoroutine != null)
        {
            StopCoroutine(scrollCoroutine);
            scrollCoroutine = null;
        }

        // スクロールを初期位置に戻す
        if (scrollRect != null)
        {
            // A normalized position of 1 is the top of the content.
            scrollRect.verticalNormalizedPosition = 1;
        }
    }

    private IEnumerator AutoScrollText()
    {
        while (true)
        {
            // スクロールの高さを計算
            float scrollHeight = scrollRect.content.rect.height - scrollRect.viewport.rect.height;
            float scrollPosition = scrollRect.verticalNormalizedPosition * scrollHeight;

            while (scrollPosition > 0)
            {
                if (isScrolling)
                {
                    // スクロールの高さに基づいてスクロール量を調整
                    float scrollAmount = scrollSpeed / scrollHeight;

                    // テキストを上にスクロール
                    scrollRect.verticalNormalizedPosition -= scrollAmount * Time.deltaTime;

                    // スクロール位置を更新
                    scrollPosition = scrollRect.verticalNormalizedPosition * scrollHeight;
                }
                // Yields every frame, even while paused, so the loop resumes smoothly when the
                // pointer leaves.
                yield return null;
            }

            // 次のスクロールまで待つ
            yield return new WaitForSeconds(waitTime);

            // テキストを初期位置に戻す
            scrollRect.verticalNormalizedPosition = 1;

            // A second pause at the top comes before the next scroll pass.
            yield return new WaitForSeconds(waitTime);
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        isScrolling = false;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        isScrolling = true;
    }

    public void OnScroll(PointerEventData eventData)
    {
        // マウスホイールスクロールで手動スクロール可能にする
        float newScrollPosition = scrollRect.verticalNormalizedPosition - (eventData.scrollDelta.y / 100f);
        scrollRect.verticalNormalizedPosition = Mathf.Clamp(newScrollPosition, minScrollPosition, maxScrollPosition);
    }
}
