/*
 * Builds a scrollable list of item buttons from the goods inventory and lets the player use a
 * listed item to restore HP through a confirmation panel. Start fills the list, wires the cancel
 * button and subscribes to inventory and HP change events, and OnDestroy removes those
 * subscriptions. Clicking a button stores the item in selectedGoods, rewires the confirm button
 * and starts a coroutine that slides the item's detail text horizontally. Confirming consumes one
 * unit, raises HP capped at the maximum and rebuilds the list. Items with ids 4001 to 4004 are
 * kept out of the list and shown on their own fixed canvases.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;
using System.Linq;

public class GoodsInventoryManager : MonoBehaviour
{
    public GoodsInventory goodsInventory;
    public GameObject buttonPrefab;
    public Transform contentPanel;
    public ScrollRect scrollRect;
    /// <summary>
    /// Normalized vertical scroll limits used to clamp scrolling in Update; 0 is the bottom of the
    /// list and 1 the top.
    /// </summary>
    public float minScrollPosition = 0f;
    public float maxScrollPosition = 1f;
    /// <summary>
    /// Horizontal speed of the detail text in content pixels per second, turned into a normalized
    /// step in AutoScrollDetailText.
    /// </summary>
    public float scrollSpeed = 20f;

    [Header("Confirmation Panel Elements")]
    public GameObject confirmationPanel;
    public TMP_Text messageText;
    public Button confirmButton;
    public Button cancelButton;

    [Header("HP Display Elements")]
    public TMP_Text hpDisplayText;

    [Header("Special Item Canvases")]
    public GameObject canvas4001;
    public GameObject canvas4002;
    public GameObject canvas4003;
    public GameObject canvas4004;

    public PlayerStatusData playerStatusData;
    public GaugeController gaugeController;

    [Header("Detail Scroll View Elements")]
    public ScrollRect detailScrollView;
    public TMP_Text detailText;
    /// <summary>
    /// Seconds the detail text pauses before scrolling, at its end, and again after jumping back to
    /// the start.
    /// </summary>
    public float waitTime = 2f;

    /// <summary>
    /// Item from the last button click; ConfirmAction reads it, so it must be set before the
    /// confirm button fires.
    /// </summary>
    private GoodsInventory.InventoryGoodsData selectedGoods;
    /// <summary>
    /// Handle of the running detail-scroll coroutine, kept so a new selection or closing the panel
    /// can stop it before another starts.
    /// </summary>
    private Coroutine scrollCoroutine;

    void Start()
    {
        PopulateInventory();

        if (scrollRect != null)
        {
            // Set after PopulateInventory so the list opens at its top.
            scrollRect.verticalNormalizedPosition = 1f;
        }

        confirmationPanel.SetActive(false);
        cancelButton.onClick.AddListener(HideConfirmationPanel);
        //インベントリ所持数が変更された時、呼び出し先で登録された関数が呼ばれる。
        goodsInventory.OnInventoryChanged += UpdateInventoryDisplay;

        // Gauge Controllerの初期設定
        gaugeController.SetMaxHP(playerStatusData.maxhp);
        // Sets the gauge straight to the current HP so the first frame shows no fill animation.
        gaugeController.SetHPWithoutAnimation(playerStatusData.hp);

        // HPの変更時にゲージを更新するイベントを登録
        playerStatusData.OnHPChanged += UpdateHPAndGauge;

        UpdateHPDisplay();

        // 特別なアイテムの表示を更新
        UpdateSpecialItemCanvases();
    }

    private void OnDestroy()
    {
        goodsInventory.OnInventoryChanged -= UpdateInventoryDisplay;
        playerStatusData.OnHPChanged -= UpdateHPAndGauge;
    }

    private void UpdateHPAndGauge(int newHP)
    {
        gaugeController.UpdateHP(newHP);
        UpdateHPDisplay();
    }

    void PopulateInventory()
    {
        // Every old button is destroyed first, so repeated rebuilds do not pile up duplicates.
        foreach (Transform child in contentPanel)
        {
            Destroy(child.gameObject);
        }

        // Only ids below 4000 become list buttons, sorted ascending by id; 4001 to 4004 are
        // handled by UpdateSpecialItemCanvases.
        List<GoodsInventory.InventoryGoodsData> sortedGoods = goodsInventory.goodsInventory
            .FindAll(goods => goods.id < 4000)
            .OrderBy(goods => goods.id)
            .ToList();

        foreach (var goods in sortedGoods)
        {
            GameObject buttonObj = Instantiate(buttonPrefab, contentPanel);
            GoodsButtonController buttonController = buttonObj.GetComponent<GoodsButtonController>();

            if (buttonController != null)
            {
                buttonController.SetupButton(goods);
                // The foreach variable is fresh on each pass, so each lambda passes its own
                // button's item rather than the last one.
                buttonController.itemButton.onClick.AddListener(() => OnItemButtonClicked(goods));
            }
            else
            {
                Debug.LogError("GoodsButtonControllerがボタンプレファブにアタッチされていません。");
            }
        }

        UpdateScrollBounds();
    }

    void OnItemButtonClicked(GoodsInventory.InventoryGoodsData goodsData)
    {
        selectedGoods = goodsData;

        // At full HP the item cannot heal, so confirm only closes the panel and nothing is
        // consumed.
        if (playerStatusData.hp >= playerStatusData.maxhp)
        {
            messageText.text = "使用しても\n効果がありません";
            // Listeners are cleared before each rebind; otherwise handlers from earlier clicks
            // would accumulate and all fire together.
            confirmButton.onClick.RemoveAllListeners();
            confirmButton.onClick.AddListener(HideConfirmationPanel);
        }
        else
        {
            messageText.text = $"{goodsData.name}\nを使用しますか？";
            confirmButton.onClick.RemoveAllListeners();
            confirmButton.onClick.AddListener(() => ConfirmAction());
        }

        detailText.text = goodsData.detail;

        // 確認パネルをアクティブにする前に、scrollViewのサイズを設定する
        SetScrollViewContentSize();

        // 詳細テキストのスクロールを開始する
        StartScrollingDetail();

        // 確認パネルをアクティブにする
        confirmationPanel.SetActive(true);
    }

    // テキストの幅に基づいてscrollViewのコンテンツサイズを調整
    void SetScrollViewContentSize()
    {
        // preferredWidth is the width the text needs on one line, so the content becomes as wide
        // as the full text and the overflow can be scrolled.
        float textWidth = detailText.preferredWidth;
        RectTransform contentRect = detailScrollView.content;
        contentRect.sizeDelta = new Vector2(textWidth, contentRect.sizeDelta.y);

        // スクロールの開始位置を設定する
        detailScrollView.horizontalNormalizedPosition = 0f; // テキストの最初から開始
    }

    // scrollViewのスクロール開始
    void StartScrollingDetail()
    {
        if (scrollCoroutine != null)
        {
            StopCoroutine(scrollCoroutine);
        }
        scrollCoroutine = StartCoroutine(AutoScrollDetailText());
    }

    // scrollViewのスクロールコルーチン
    System.Collections.IEnumerator AutoScrollDetailText()
    {
        // 最初に指定した秒数待機
        yield return new WaitForSeconds(waitTime);

        // Repeats until stopped by StopScrollingDetail or a new selection: scroll to the end,
        // wait, jump back, wait.
        while (true)
        {
            // スクロールの進行方向と量を設定
            float scrollWidth = detailScrollView.content.rect.width - detailScrollView.viewport.rect.width;
            float scrollPosition = detailScrollView.horizontalNormalizedPosition * scrollWidth;

            // 終端に達するまでスクロールする
            while (scrollPosition < scrollWidth)
            {
                // Converts pixels per second into a normalized step. Example: scrollSpeed 20 and
                // scrollWidth 200 give 0.1 per second, so the end is reached after about 10
                // seconds.
                float scrollAmount = (scrollSpeed / scrollWidth);
                detailScrollView.horizontalNormalizedPosition += scrollAmount * Time.deltaTime;
                scrollPosition = detailScrollView.horizontalNormalizedPosition * scrollWidth;
                yield return null;
            }

            // 指定した秒数待機
            yield return new WaitForSeconds(waitTime);

            // スクロール位置を先頭に戻してから、次のスクロールに進む
            detailScrollView.horizontalNormalizedPosition = 0f;
            yield return new WaitForSeconds(waitTime); // 再スクロールまでの待機
        }
    }

    void ConfirmAction()
    {
        // With no selection nothing is consumed, but the panel still closes below.
        if (selectedGoods != null && playerStatusData != null)
        {
            // アイテムを消費する
            goodsInventory.RemoveGoods(selectedGoods.id, 1);

            // HPを回復する（Value1の値に基づいて回復量を決定）
            int healAmount = selectedGoods.value1;
            // The heal is capped at maxhp: hp 80, maxhp 100 and value1 30 give min(110, 100) =
            // 100.
            playerStatusData.hp = Mathf.Min(playerStatusData.hp + healAmount, playerStatusData.maxhp);

            // ログ出力
            Debug.Log($"{selectedGoods.name}を使用しました。HPが{healAmount}回復しました。");

            UpdateInventoryDisplay();
        }
        HideConfirmationPanel();
    }

    void HideConfirmationPanel()
    {
        confirmationPanel.SetActive(false);
        // Closing also stops and rewinds the detail scroll, so the next opening starts from the
        // left.
        StopScrollingDetail();
    }

    // scrollViewのスクロールを停止
    void StopScrollingDetail()
    {
        if (scrollCoroutine != null)
        {
            StopCoroutine(scrollCoroutine);
            scrollCoroutine = null;
        }

        if (detailScrollView != null)
        {
            detailScrollView.horizontalNormalizedPosition = 0f; // スクロールバーを最初の位置に戻す
        }
    }

    void UpdateInventoryDisplay()
    {
        PopulateInventory();
        UpdateSpecialItemCanvases();
    }

    void UpdateHPDisplay()
    {
        if (hpDisplayText != null)
        {
            hpDisplayText.text = $"HP: {playerStatusData.hp} / {playerStatusData.maxhp}";
        }
    }

    // 特別なアイテムの処理をまとめる
    void UpdateSpecialItemCanvases()
    {
        // 特別なアイテムのIDとそれらに対応するCanvasオブジェクトを辞書に格納
        int[] specialItemIds = new int[] { 4001, 4002, 4003, 4004 };
        // Maps each special id to its canvas; an id with no held item hides its canvas.
        Dictionary<int, GameObject> specialItemCanvases = new Dictionary<int, GameObject>
    {
        { 4001, canvas4001 },
        { 4002, canvas4002 },
        { 4003, canvas4003 },
        { 4004, canvas4004 }
    };

        foreach (int itemId in specialItemIds)
        {
            // アイテムを探す
            GoodsInventory.InventoryGoodsData itemData = goodsInventory.goodsInventory.Find(goods => goods.id == itemId);

            if (itemData != null && specialItemCanvases.ContainsKey(itemId))
            {
                // Canvasをアクティブにしてアイテムの値を表示
                specialItemCanvases[itemId].SetActive(true);
                // Each special canvas must carry a GoodsButtonController; it reuses the list
                // button layout for display only.
                GoodsButtonController buttonController = specialItemCanvases[itemId].GetComponent<GoodsButtonController>();
                buttonController.SetupButton(itemData);

                // ボタンを押せないようにする
                buttonController.itemButton.interactable = false;

                // Quantityを4001のみ表示、その他は非表示にする
                buttonController.quantityText.gameObject.SetActive(itemId == 4001);
                buttonController.value1Text.gameObject.SetActive(false);
            }
            else if (specialItemCanvases.ContainsKey(itemId))
            {
                // アイテムが存在しない場合、Canvasを非表示に
                specialItemCanvases[itemId].SetActive(false);
            }
        }
    }

    // スクロールバーの上限・下限を設定するメソッド
    void UpdateScrollBounds()
    {
        if (scrollRect != null)
        {
            float contentHeight = contentPanel.GetComponent<RectTransform>().rect.height;
            float viewportHeight = scrollRect.viewport.rect.height;

            // スクロールバーが必要かどうかを確認
            scrollRect.vertical = contentHeight > viewportHeight;

            // 正規化位置は内容の高さによらず1が最上部なので、上限は1にする
            maxScrollPosition = 1f;

            // 現在のスクロール位置をクランプ
            scrollRect.verticalNormalizedPosition = Mathf.Clamp(scrollRect.verticalNormalizedPosition, minScrollPosition, maxScrollPosition);
        }
    }

    void Update()
    {
        if (scrollRect != null)
        {
            // The wheel delta is added directly to the normalized position, so a delta of 0.1
            // moves a tenth of the whole scroll range, whatever the list length.
            float scrollInput = Input.GetAxis("Mouse ScrollWheel");
            if (scrollInput != 0)
            {
                float newScrollPosition = scrollRect.verticalNormalizedPosition + scrollInput;
                scrollRect.verticalNormalizedPosition = Mathf.Clamp(newScrollPosition, minScrollPosition, maxScrollPosition);
            }

            // スクロール位置が上限・下限の範囲内にあることを保証
            scrollRect.verticalNormalizedPosition = Mathf.Clamp(scrollRect.verticalNormalizedPosition, minScrollPosition, maxScrollPosition);
        }
    }
}
