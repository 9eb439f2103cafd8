/*
 * Drives a character menu with portrait cycling, two toggles that flip the isG and isN flags of
 * the scene's CharacterFollower, an affinity gauge with level text, a list of situation counts,
 * and one goods button for item 4001. Each toggle stays locked until the event named by
 * isGEventName or isNEventName is completed in EventManager. Update rechecks this every frame and
 * reapplies the interactable state and lock visuals. The goods button refreshes when the inventory
 * changes and the situation list when affinity changes; OnDestroy removes both subscriptions.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HeroineMenuController : MonoBehaviour
{
    [Header("UI Elements")]
    public Image portraitImage;
    public Button isGToggleButton;
    public Image isGImage;
    public Image toggleDisabledImage;
    /// <summary>
    /// Whether the isG toggle is locked; Update overwrites it every frame from the event state.
    /// </summary>
    public bool isGToggleDisabled = false;

    [Header("isN Toggle Elements")]
    public Button isNToggleButton;
    public GameObject isNToggleLockPanel;
    public Image hukuIcon;

    /// <summary>
    /// Whether the isN toggle is locked; also overwritten every frame from the event state.
    /// </summary>
    public bool isNToggleDisabled = false;

    [Header("Affinity UI Elements")]
    public Image affinityGaugeFillImage;
    public Image affinityGaugeBackgroundImage;
    public TextMeshProUGUI levelText;

    [Header("Goods Inventory Elements")]
    public GoodsButtonController goodsButtonController;
    public GoodsInventory goodsInventory;
    public PlayerItemData playerItemData;

    [Header("Situation UI Elements")]
    public TextMeshProUGUI situationTitleText;
    public TextMeshProUGUI situationCountText;

    [Header("Portrait Sprites")]
    public List<Sprite> portraitSprites;

    [Header("Affinity Data")]
    public AffinityData affinityData;

    [Header("Situation Tracker")]
    public SituationTracker situationTracker;

    [Header("Event Manager References")]
    public EventManager eventManager;
    /// <summary>
    /// Names of the events whose completion unlocks the isG and isN toggles.
    /// </summary>
    public string isGEventName;
    public string isNEventName;

    /// <summary>
    /// Index into portraitSprites, kept in range by the wrapping in NextPortrait and
    /// PreviousPortrait.
    /// </summary>
    private int currentPortraitIndex = 0;
    private CharacterFollower characterFollower;

    void Start()
    {
        // Takes the first CharacterFollower in the scene; if there is none, both toggles and the
        // icon alpha do nothing.
        characterFollower = FindObjectOfType<CharacterFollower>();
        if (characterFollower == null)
        {
            Debug.LogError("CharacterFollower not found in the scene.");
        }

        if (portraitSprites == null || portraitSprites.Count == 0)
        {
            Debug.LogWarning("Portrait sprites list is empty or not assigned.");
        }
        else
        {
            SetPortraitImage(currentPortraitIndex);
        }

        if (isGToggleButton != null)
        {
            isGToggleButton.onClick.AddListener(ToggleIsG);
        }
        else
        {
            Debug.LogError("isGToggleButton is not assigned.");
        }

        if (isNToggleButton != null)
        {
            isNToggleButton.onClick.AddListener(ToggleIsN);
        }
        else
        {
            Debug.LogError("isNToggleButton is not assigned.");
        }

        if (eventManager == null)
        {
            Debug.LogError("EventManager is not assigned.");
            // Without an EventManager the rest of the setup, including the event subscriptions, is
            // skipped.
            return;
        }

        UpdateToggleStatesBasedOnEvents();
        UpdateIsGImageVisibility();
        UpdateNToggleButtonState();
        SetupAffinityGauge();
        UpdateAffinityUI();
        UpdateSituationText();
        UpdateGToggleButtonState();

        // This menu's goods button only ever shows item 4001.
        SetupGoodsButton(4001);
        goodsInventory.OnInventoryChanged += OnGoodsInventoryChanged;

        if (affinityData != null)
        {
            affinityData.OnAffinityChanged += OnAffinityChanged;
        }
    }

    private void OnGoodsInventoryChanged()
    {
        SetupGoodsButton(4001);
    }

    private void Update()
    {
        // Polled each frame, so a newly completed event unlocks its toggle without reopening the
        // menu.
        UpdateNToggleButtonState();
        UpdateGToggleButtonState();
        UpdateToggleStatesBasedOnEvents();
        UpdatePortraitAlpha();//専用メソッドで透明度算出・反映
    }

    private void UpdatePortraitAlpha()
    {
        if (characterFollower != null && hukuIcon != null)
        {
            //キャラを再従者にしているとき、透明度を調整する(注意-他シーン依存！)
            float newAlpha = characterFollower.isN ? 0.5f : 1.0f;
            Color newColor = hukuIcon.color;
            newColor.a = newAlpha;
            hukuIcon.color = newColor;
        }
    }

    private void UpdateToggleStatesBasedOnEvents()
    {
        // Toggle states should depend on the event completion state.
        if (eventManager.IsEventCompleted(isGEventName))
        {
            SetGToggleDisabled(false);
        }
        else
        {
            SetGToggleDisabled(true);
        }

        if (eventManager.IsEventCompleted(isNEventName))
        {
            isNToggleDisabled = false;
            UpdateNToggleButtonState();
        }
        else
        {
            isNToggleDisabled = true;
            UpdateNToggleButtonState();
        }
    }

    void SetupGoodsButton(int itemId)
    {
        if (goodsButtonController == null)
        {
            return;
        }

        // Search in GoodsInventory
        var itemData = goodsInventory.goodsInventory.Find(g => g.id == itemId);
        if (itemData != null)
        {
            goodsButtonController.SetupButton(itemData);
        }
        else
        {
            // Search in PlayerItemData
            var goodsData = playerItemData.goods.Find(g => g.id == itemId);
            if (goodsData != null)
            {
                if (goodsButtonController.itemNameText != null)
                    goodsButtonController.itemNameText.text = goodsData.name;
                if (goodsButtonController.quantityText != null)
                    goodsButtonController.quantityText.text = "0";

                // The sprite field names a file under a Resources/Sprites folder.
                Sprite itemSprite = Resources.Load<Sprite>($"Sprites/{goodsData.sprite}");
                if (itemSprite != null)
                {
                    goodsButtonController.itemImage.sprite = itemSprite;
                }
                else
                {
                    Debug.LogWarning($"スプライト {goodsData.sprite} が見つかりません。Resources/Sprites フォルダに存在しない可能性があります。");
                }

                if (goodsButtonController.value1Text != null)
                {
                    // The value1 text shows only when value1 is nonzero.
                    goodsButtonController.value1Text.gameObject.SetActive(goodsData.value1 != 0);
                    if (goodsData.value1 != 0)
                    {
                        goodsButtonController.value1Text.text = $"{goodsData.value1}";
                    }
                }
            }
            else
            {
                Debug.LogError($"Item with ID {itemId} not found in PlayerItemData.");
            }
        }
    }


    public void ToggleIsN()
    {
        if (!isNToggleDisabled && characterFollower != null)
        {
            // Flipping does nothing while the toggle is locked or no CharacterFollower was found.
            characterFollower.isN = !characterFollower.isN;
            Debug.Log($"CharacterFollower.isN set to {characterFollower.isN}");
        }
    }

    //複数行・複雑化・誤解を生む、では、もっと小分けにしたほうが挙動調整が容易
    private void UpdateNToggleButtonState()
    {
        //ボタンの活性化処理
        if (isNToggleButton != null)
        {
            isNToggleButton.interactable = !isNToggleDisabled;
        }

        //手前に置いたパネルの活性化処理
        if (isNToggleLockPanel != null)
        {
            // The lock panel shows exactly while the button is not interactable.
            isNToggleLockPanel.SetActive(isNToggleDisabled);
        }
    }

    private void UpdateIsGImageVisibility()
    {
        if (isGImage != null && characterFollower != null)
        {
            // The image shows while isG is set; it refreshes at Start and after each toggle.
            isGImage.enabled = characterFollower.isG;
        }
    }

    private void UpdateGToggleButtonState()
    {
        if (isGToggleButton != null)
        {
            isGToggleButton.interactable = !isGToggleDisabled;
        }

        if (toggleDisabledImage != null)
        {
            toggleDisabledImage.gameObject.SetActive(isGToggleDisabled);
        }
    }

    public void ToggleIsG()
    {
        if (!isGToggleDisabled && characterFollower != null)
        {
            characterFollower.isG = !characterFollower.isG;
            Debug.Log($"CharacterFollower.isG set to {characterFollower.isG}");
            UpdateIsGImageVisibility();
        }
    }

    public void SetGToggleDisabled(bool disabled)
    {
        isGToggleDisabled = disabled;
        UpdateGToggleButtonState();
    }

    public void NextPortrait()
    {
        if (portraitSprites == null || portraitSprites.Count == 0)
        {
            return;
        }

        // Wraps forward; with 3 sprites, index 2 goes to 0.
        currentPortraitIndex = (currentPortraitIndex + 1) % portraitSprites.Count;
        SetPortraitImage(currentPortraitIndex);
    }

    public void PreviousPortrait()
    {
        if (portraitSprites == null || portraitSprites.Count == 0)
        {
            return;
        }

        // Adding Count before the modulo keeps the result non-negative: with 3 sprites, index 0
        // goes to (0 - 1 + 3) % 3 = 2.
        currentPortraitIndex = (currentPortraitIndex - 1 + portraitSprites.Count) % portraitSprites.Count;
        SetPortraitImage(currentPortraitIndex);
    }

    private void SetPortraitImage(int index)
    {
        if (index >= 0 && index < portraitSprites.Count)
        {
            portraitImage.sprite = portraitSprites[index];
        }
        else
        {
            Debug.LogError("Invalid portrait index.");
        }
    }

    private void UpdateAffinityUI()
    {
        if (affinityData != null)
        {
            // The float cast gives a fractional fill, e.g. 30 of 120 gives 0.25.
            float fillAmount = (float)affinityData.currentAffinity / affinityData.currentMaxAffinity;
            if (affinityGaugeFillImage != null)
            {
                affinityGaugeFillImage.fillAmount = fillAmount;
            }

            if (levelText != null)
            {
                levelText.text = $"Lv{affinityData.GetDisplayedLevel()}";
            }
        }
    }

    private void UpdateSituationText()
    {
        if (situationTracker != null && situationTitleText != null && situationCountText != null)
        {
            // Both texts are rebuilt from empty, one line per situation, so the title and count
            // columns line up row by row.
            situationTitleText.text = "";
            situationCountText.text = "";

            foreach (var situation in situationTracker.situations)
            {
                situationTitleText.text += $"{situation.title}\n";
                situationCountText.text += $"{situation.count}回\n";
            }
        }
    }

    public void RefreshAffinityUI()
    {
        UpdateAffinityUI();
    }

    private void SetupAffinityGauge()
    {
        if (affinityGaugeFillImage != null)
        {
            // Fills from the bottom up, so fillAmount 0.25 shows the bottom quarter.
            affinityGaugeFillImage.type = Image.Type.Filled;
            affinityGaugeFillImage.fillMethod = Image.FillMethod.Vertical;
            affinityGaugeFillImage.fillOrigin = (int)Image.OriginVertical.Bottom;
        }
    }

    private void OnAffinityChanged(int newAffinity)
    {
        // An affinity change redraws only the situation list; the gauge and level are redrawn
        // through RefreshAffinityUI.
        UpdateSituationText();
    }

    public void RefreshSituationText()
    {
        UpdateSituationText();
    }

    private void OnDestroy()
    {
        if (goodsInventory != null)
        {
            goodsInventory.OnInventoryChanged -= OnGoodsInventoryChanged;
        }
        if (affinityData != null)
        {
            affinityData.OnAffinityChanged -= OnAffinityChanged;
        }
    }
}
