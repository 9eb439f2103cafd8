/*
 * Runs the shop screen. It works out a shop level from completed stages and held items, fills
 * availableGoods from that level's item slots, and builds one button per item. Picking an item
 * opens a confirmation panel with an auto-scrolling detail line; confirming opens a purchase panel
 * whose confirm button either buys or just closes, depending on money. A purchase spends money,
 * adds goods, may queue an event, requests a save and re-checks the shop level, which can rebuild
 * the list through OnShopLevelChanged.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;
using System.Collections;

public class ShopInventoryManager : MonoBehaviour
{
    /// <summary>
    /// Raised by CheckAndSetShopLevel only when the computed level differs from the current one;
    /// Awake subscribes the handler that rebuilds the list.
    /// </summary>
    public event System.Action OnShopLevelChanged;
    /// <summary>
    /// Raised after a purchase of an item listed in itemEvents, once its event has been queued and
    /// the save requested.
    /// </summary>
    public event System.Action OnBuyEventItem;

    [SerializeField]
    public List<ItemEvent> itemEvents = new List<ItemEvent>();

    public EventManager eventManager;

    public WorldProgressData worldProgressData;
    /// <summary>
    /// Unlock rules for shop levels; an entry counts only if its stage is completed, and an itemId
    /// of 0 means no item is required.
    /// </summary>
    public List<WorldStageShopLevel> worldStageShopLevels = new List<WorldStageShopLevel>();
    public PlayerItemData playerItemData;
    public int shopLevelIndex = 0;
    public GameObject buttonPrefab;
    public Transform contentPanel;
    public ScrollRect scrollRect;
    public float minScrollPosition = 0f;
    public float maxScrollPosition = 1f;

    [Header("Confirmation Panel Elements")]
    public GameObject confirmationPanel;
    public TMP_Text messageText;
    public Button confirmButton;
    public Button cancelButton;
    public IncrementDecrementController incrementDecrementController;

    [Header("Purchase Panel Elements")]
    public GameObject purchasePanel;
    public TMP_Text purchaseMessageText;
    public TMP_Text itemQuantityText;
    public Button purchaseConfirmButton;
    public Button purchaseCancelButton;

    public GoodsInventory goodsInventory;
    public PlayerInventory playerInventory;
    public PurchaseItemDisplay purchaseItemDisplay;

    [Header("Detail Scroll View Elements")]
    public ScrollRect detailScrollView;
    public TMP_Text detailText;
    public float scrollSpeed = 20.0f;
    public float waitTime = 2.0f;

    /// <summary>
    /// Goods offered at the current level, rebuilt from scratch by SetShopLevel; each goods appears
    /// at most once.
    /// </summary>
    public List<PlayerItemData.GoodsData> availableGoods = new List<PlayerItemData.GoodsData>();

    private PlayerItemData.GoodsData selectedGoods;
    /// <summary>
    /// Ids here keep the quantity buttons enabled even though they are at or above 4000.
    /// </summary>
    private HashSet<int> exceptionItemIds = new HashSet<int> { 4001 };
    /// <summary>
    /// Maps goods id to its button so UpdateShopButtons can hide buttons for held goods; rebuilt
    /// together with the buttons.
    /// </summary>
    private Dictionary<int, GameObject> itemButtons = new Dictionary<int, GameObject>();
    /// <summary>
    /// The running detail-scroll coroutine, kept so a new selection or closing the panel can stop
    /// it.
    /// </summary>
    private Coroutine scrollCoroutine;

    [System.Serializable]
    public class WorldStageShopLevel
    {
        public string worldStage;
        public int shopLevel;
        public int itemId;
    }

    [System.Serializable]
    public class ItemEvent
    {
        public int itemId;
        public string eventName;
    }

    /// <summary>
    /// The level is computed before the handler below is attached, so that handler does not run for
    /// a change found here; the list is built explicitly instead.
    /// </summary>
    private void Awake()
    {
        if (goodsInventory != null)
        {
            CheckAndSetShopLevel();
            SetShopLevel(shopLevelIndex);
            PopulateShop();
        }
        else
        {
            Debug.LogError("GoodsInventoryが設定されていません。初期化に失敗しました。");
        }

        OnShopLevelChanged += () =>
        {
            // this != null is Unity's check for a destroyed component, so a late raise does not
            // touch a destroyed shop.
            if (this != null && goodsInventory != null)
            {
                SetShopLevel(shopLevelIndex);
                PopulateShop();
                UpdateShopButtons();
            }
        };

        confirmationPanel?.SetActive(false);
        purchasePanel?.SetActive(false);
    }

    private void Start()
    {
        if (scrollRect != null)
        {
            scrollRect.verticalNormalizedPosition = 1;
        }

        cancelButton?.onClick.AddListener(HideConfirmationPanel);
        purchaseCancelButton?.onClick.AddListener(HidePurchasePanel);

        if (goodsInventory != null)
        {
            // UpdateShopButtons then reruns whenever the held goods change, e.g. right after a
            // purchase adds an item.
            goodsInventory.OnInventoryChanged += UpdateShopButtons;
            UpdateShopButtons();
        }
        else
        {
            Debug.LogError("GoodsInventoryが設定されていません。ボタンの初期化に失敗しました。");
        }
    }

    private void ReloadCurrentScene()
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// Takes the highest shopLevel among qualifying entries, starting from 0, so with no qualifying
    /// entries the level is 0. E.g. completed entries at levels 1 and 3, where the level-3 entry
    /// needs an item that is not held, give level 1. The level can also drop if a required item is
    /// no longer held.
    /// </summary>
    private void CheckAndSetShopLevel()
    {
        int highestShopLevel = 0;

        foreach (var worldStageShopLevel in worldStageShopLevels)
        {
            var (worldIndex, stageIndex) = worldProgressData.ParseWorldStage(worldStageShopLevel.worldStage);

            // Indices from the parser are range-checked before use, so an entry naming an unknown
            // world or stage is ignored.
            if (worldIndex >= 0 && worldIndex < worldProgressData.worlds.Length &&
                stageIndex >= 0 && stageIndex < worldProgressData.worlds[worldIndex].stages.Length &&
                worldProgressData.worlds[worldIndex].stages[stageIndex].isCompleted)
            {
                if (worldStageShopLevel.itemId == 0)
                {
                    if (worldStageShopLevel.shopLevel > highestShopLevel)
                    {
                        highestShopLevel = worldStageShopLevel.shopLevel;
                    }
                }
                else
                {
                    if (HasRequiredItemInInventory(worldStageShopLevel.itemId))
                    {
                        if (worldStageShopLevel.shopLevel > highestShopLevel)
                        {
                            highestShopLevel = worldStageShopLevel.shopLevel;
                        }
                    }
                }
            }
        }

        if (shopLevelIndex != highestShopLevel)
        {
            shopLevelIndex = highestShopLevel;
            Debug.Log($"決定されたショップレベル: {shopLevelIndex}");

            OnShopLevelChanged?.Invoke();
        }
    }

    private bool HasRequiredItemInInventory(int itemId)
    {
        return goodsInventory.goodsInventory.Find(goods => goods.id == itemId) != null;
    }

    /// <summary>
    /// The list is cleared first, so an unset PlayerItemData or an out-of-range index leaves the
    /// shop with no goods.
    /// </summary>
    public void SetShopLevel(int index)
    {
        availableGoods.Clear();

        if (playerItemData == null)
        {
            Debug.LogError("PlayerItemDataが設定されていません。");
            return;
        }

        if (index < 0 || index >= playerItemData.shopLevel.Count)
        {
            Debug.LogError("指定されたショップレベルのインデックスが範囲外です。");
            return;
        }

        var shopLevelData = playerItemData.shopLevel[index];
        AddGoodsToShopInventory(shopLevelData.item1);
        AddGoodsToShopInventory(shopLevelData.item2);
        AddGoodsToShopInventory(shopLevelData.item3);
        AddGoodsToShopInventory(shopLevelData.item4);
        AddGoodsToShopInventory(shopLevelData.item5);
        AddGoodsToShopInventory(shopLevelData.item6);
        AddGoodsToShopInventory(shopLevelData.item7);
        AddGoodsToShopInventory(shopLevelData.item8);
        AddGoodsToShopInventory(shopLevelData.item9);
        AddGoodsToShopInventory(shopLevelData.item10);
        AddGoodsToShopInventory(shopLevelData.item11);
        AddGoodsToShopInventory(shopLevelData.item12);
        AddGoodsToShopInventory(shopLevelData.item13);
        AddGoodsToShopInventory(shopLevelData.item14);

        Debug.Log($"ショップレベル {index} のインベントリが初期化されました。");
    }

    private void AddGoodsToShopInventory(int itemId)
    {
        // 0 marks an empty slot; goods already in the list are skipped, and an id not found in
        // PlayerItemData only logs a warning.
        if (itemId == 0) return;
        var goods = playerItemData.goods.Find(item => item.id == itemId);
        if (goods != null && !availableGoods.Contains(goods))
        {
            availableGoods.Add(goods);
            Debug.Log("Added " + goods.name + " to shop inventory.");
        }
        else if (goods == null)
        {
            Debug.LogWarning($"Goods with ID {itemId} not found in PlayerItemData.");
        }
    }

    private void PopulateShop()
    {
        // Old buttons are destroyed and the id map is cleared together, so itemButtons never
        // points at a button from an earlier level. Destroy waits for the end of the frame, so the
        // old buttons are deactivated first to keep them out of the layout rebuilt below.
        foreach (Transform child in contentPanel)
        {
            child.gameObject.SetActive(false);
            Destroy(child.gameObject);
        }

        itemButtons.Clear();

        foreach (var goods in availableGoods)
        {
            GameObject button = Instantiate(buttonPrefab, contentPanel);
            ShopButtonController buttonController = button.GetComponent<ShopButtonController>();
            if (buttonController != null)
            {
                buttonController.SetupButton(goods);
                // goods is a fresh variable each iteration, so each listener opens its own item.
                buttonController.itemButton.onClick.AddListener(() => OnItemButtonClicked(goods));
                itemButtons[goods.id] = button;
            }
            else
            {
                Debug.LogError("ShopButtonControllerがボタンプレファブにアタッチされていません。");
            }
        }

        // The layout is rebuilt now so the content height read by UpdateScrollBounds includes the
        // new buttons.
        LayoutRebuilder.ForceRebuildLayoutImmediate(contentPanel.GetComponent<RectTransform>());
        UpdateScrollBounds();
    }

    private void OnItemButtonClicked(PlayerItemData.GoodsData goodsData)
    {
        selectedGoods = goodsData;
        messageText.text = goodsData.name ?? "";
        var existingGoods = goodsInventory.goodsInventory.Find(item => item.id == goodsData.id);
        int currentQuantity = existingGoods != null ? existingGoods.quantity : 0;
        itemQuantityText.text = $"所持数: {currentQuantity}";
        detailText.text = goodsData.detail;

        SetScrollViewContentSize();
        StartScrollingDetail();

        // Ids of 4000 and above get a fixed quantity unless listed in exceptionItemIds, e.g. 4000
        // and 4500 lock the buttons, while 4001 and 3999 leave them usable.
        if (goodsData.id >= 4000 && !exceptionItemIds.Contains(goodsData.id))
        {
            incrementDecrementController.ToggleButtonsInteractable(false);
        }
        else
        {
            incrementDecrementController.ToggleButtonsInteractable(true);
        }

        confirmationPanel.SetActive(true);

        // Listeners are cleared first so repeated selections do not stack several
        // ShowPurchasePanel calls on one click.
        confirmButton.onClick.RemoveAllListeners();
        confirmButton.onClick.AddListener(ShowPurchasePanel);
    }

    private void SetScrollViewContentSize()
    {
        // Content width follows the text's preferred width so the horizontal scroll spans the
        // whole line, and the view starts at its left edge.
        float textWidth = detailText.preferredWidth;
        RectTransform content = detailScrollView.content;
        content.sizeDelta = new Vector2(textWidth, content.sizeDelta.y);

        detailScrollView.horizontalNormalizedPosition = 0;
    }

    private void StartScrollingDetail()
    {
        // Only one scroll coroutine runs; the previous item's one is stopped before a new one
        // starts.
        if (scrollCoroutine != null)
        {
            StopCoroutine(scrollCoroutine);
        }

        scrollCoroutine = StartCoroutine(AutoScrollDetailText());
    }

    /// <summary>
    /// After waitTime, scrolls right at scrollSpeed units per second, waits, jumps back to the
    /// start, waits and repeats until stopped. E.g. content 500 wide in a 300 viewport gives
    /// scrollWidth 200, so speed 20 adds 0.1 per second and reaches the end in about 10 seconds.
    /// When the text fits (scrollWidth 0 or less), the inner loop is skipped and only the waits
    /// run.
    /// </summary>
    private IEnumerator AutoScrollDetailText()
    {
        yield return new WaitForSeconds(waitTime);

        while (true)
        {
            float scrollWidth = detailScrollView.content.rect.width - detailScrollView.viewport.rect.width;
            float scrollPosition = detailScrollView.horizontalNormalizedPosition * scrollWidth;

            while (scrollPosition < scrollWidth)
            {
                float normalizedSpeed = scrollSpeed / scrollWidth;
                detailScrollView.horizontalNormalizedPosition += normalizedSpeed * Time.deltaTime;

                scrollPosition = detailScrollView.horizontalNormalizedPosition * scrollWidth;
                yield return null;
            }

            yield return new WaitForSeconds(waitTime);
            detailScrollView.horizontalNormalizedPosition = 0;

            yield return new WaitForSeconds(waitTime);
        }
        
    }
    private void ShowPurchasePanel()
    {
        confirmationPanel.SetActive(false);

        // The total is unit price times the chosen quantity, e.g. 150 × 3 = 450.
        int selectedQuantity = incrementDecrementController.GetCurrentValue();
        int totalPrice = selectedGoods.price * selectedQuantity;

        // Ids from 4002 up to but not including 6000 get a message without the quantity.
        if (selectedGoods.id >= 4002 && selectedGoods.id < 6000)
        {
            purchaseMessageText.text = $"{selectedGoods.name}を購入しますか？\n合計金額: {totalPrice} 円";
        }
        else
        {
            purchaseMessageText.text = $"{selectedGoods.name}を{selectedQuantity}個購入しますか？\n合計金額: {totalPrice} 円";
        }

        purchaseConfirmButton.onClick.RemoveAllListeners();

        // The confirm button is rewired each time: when money covers the total it buys, otherwise
        // the message says so and the button only closes the panel.
        if (totalPrice <= playerInventory.money)
        {
            purchaseConfirmButton.onClick.AddListener(ConfirmPurchase);
        }
        else
        {
            purchaseMessageText.text = "所持金が足りません";
            purchaseConfirmButton.onClick.AddListener(HidePurchasePanel);
        }

        purchasePanel.SetActive(true);
    }

    /// <summary>
    /// Quantity and total are read again and the money checked again before spending, so the charge
    /// matches the controller's value at confirm time.
    /// </summary>
    private void ConfirmPurchase()
    {
        int selectedQuantity = incrementDecrementController.GetCurrentValue();
        int totalPrice = selectedGoods.price * selectedQuantity;

        if (totalPrice <= playerInventory.money)
        {
            playerInventory.SpendMoney(totalPrice);

            AudioManager.Instance.PlaySFX("レジ");

            goodsInventory.AddGoods(selectedGoods.id, selectedQuantity, playerItemData);
            purchaseItemDisplay?.ShowPurchasedItems(new List<GoodsInventory.InventoryGoodsData> { new GoodsInventory.InventoryGoodsData { id = selectedGoods.id, name = selectedGoods.name, sprite = selectedGoods.sprite, quantity = selectedQuantity } });

            Debug.Log($"Purchased {selectedQuantity} of {selectedGoods.name} for {totalPrice} money.");

            var matchedItemEvent = itemEvents.Find(e => e.itemId == selectedGoods.id);
            if (matchedItemEvent != null)
            {
                eventManager.AddOrSetEventWaiting(matchedItemEvent.eventName);
                Debug.LogError($"Event '{matchedItemEvent.eventName}' is set to waiting due to purchase of item ID {selectedGoods.id}");
            }

            // The save is requested before the level check, so any level change and list rebuild
            // come after the save call.
            ScriptableObjectManager.Instance.SaveAllScriptableObjects();
            CheckAndSetShopLevel();
            Debug.Log("購入後のデータをセーブしました。");

            if (matchedItemEvent != null)
            {
                OnBuyEventItem?.Invoke();
                Debug.LogError($"アイテム購入によりイベント発生Event '{matchedItemEvent.eventName}' is set to waiting due to purchase of item ID {selectedGoods.id}");
            }
        }
        // Runs whether or not the purchase went through, closing the panel and resetting the
        // quantity.
        HidePurchasePanel();
    }

    private void HideConfirmationPanel()
    {
        confirmationPanel.SetActive(false);

        // Resetting here keeps the chosen quantity from carrying over to the next item.
        incrementDecrementController.ResetValue();

        StopScrollingDetail();
    }

    private void StopScrollingDetail()
    {
        if (scrollCoroutine != null)
        {
            StopCoroutine(scrollCoroutine);
            scrollCoroutine = null;
        }

        if (detailScrollView != null)
        {
            detailScrollView.horizontalNormalizedPosition = 0;
        }
    }

    private void HidePurchasePanel()
    {
        purchasePanel.SetActive(false);
        incrementDecrementController.ResetValue();
    }

    private void UpdateScrollBounds()
    {
        if (scrollRect != null)
        {
            RectTransform contentRect = contentPanel.GetComponent<RectTransform>();

            float contentHeight = contentRect.rect.height;
            float contentPosY = contentRect.anchoredPosition.y;
            float viewportHeight = scrollRect.viewport.rect.height;
            // Vertical scrolling is enabled only when the buttons are taller than the viewport.
            scrollRect.vertical = contentHeight > viewportHeight;

            // The normalized position is 1 at the top whatever the content height, so the top stays
            // reachable after a rebuild made while the list was scrolled down.
            maxScrollPosition = 1f;

            scrollRect.verticalNormalizedPosition = Mathf.Clamp(scrollRect.verticalNormalizedPosition, minScrollPosition, maxScrollPosition);

            Debug.Log($"ContentPanel位置: {contentPosY}, 高さ: {contentHeight}, 最大スクロール位置: {maxScrollPosition}");
        }
    }

    /// <summary>
    /// Hides the button of every held goods with id 4002 or above, e.g. a held 4002 is hidden while
    /// a held 4001 or 3000 stays listed. It only hides, and PopulateShop makes fresh buttons, so it
    /// is called again after each rebuild.
    /// </summary>
    private void UpdateShopButtons()
    {
        if (goodsInventory == null || itemButtons == null)
        {
            return;
        }

        foreach (var goods in goodsInventory.goodsInventory)
        {
            if (goods.id >= 4002 && itemButtons.ContainsKey(goods.id))
            {
                GameObject button = itemButtons[goods.id];
                if (button != null && button.gameObject != null)
                {
                    button.SetActive(false);
                }
                else
                {
                    Debug.LogWarning($"Button for item ID {goods.id} is either null or destroyed.");
                }
            }
        }
    }

    private void OnDestroy()
    {
        // Detaching from goodsInventory stops its inventory changes from calling into this
        // destroyed shop.
        if (goodsInventory != null)
        {
            goodsInventory.OnInventoryChanged -= UpdateShopButtons;
        }
        OnShopLevelChanged -= () => { SetShopLevel(shopLevelIndex); };
        OnShopLevelChanged -= PopulateShop;
    }

    /// <summary>
    /// Clamps the list scroll every frame to the bounds that UpdateScrollBounds maintains.
    /// </summary>
    void Update()
    {
        if (scrollRect != null)
        {
            scrollRect.verticalNormalizedPosition = Mathf.Clamp(scrollRect.verticalNormalizedPosition, minScrollPosition, maxScrollPosition);
        }
    }
}
