/*
 * Shows the player's hand as card objects, along with a panel for the last used card, a list panel
 * for picking cards to discard, and a panel that offers several new cards. Card objects are moved
 * with DOTween and kept in step with the hand data in CardHandManager. Button clicks raise this
 * class's own events, and Start subscribes the handlers to those events and to the manager's hand
 * events. A phase (use card, list card, multi-card acquisition) and a panel up/down state decide
 * which clicks do anything, and several flags track the discard steps. Many list and phase changes
 * happen inside tween OnComplete callbacks, so they take effect only when the animation ends.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using TMPro;
using HexEditor;

public class HandUI : MonoBehaviour
{
    /// <summary>
    /// Source of the hand data; index i of cardObjects is meant to show handCards[i]. Start logs an
    /// error and returns before subscribing to anything when this is null.
    /// </summary>
    public CardHandManager cardHandManager;
    public GameObject cardPrefab;
    public Transform handPanel;
    public Transform usedCardPanel;
    public Transform listCardPanel;
    public Transform multiCardPanel;
    public Button addCardButton;
    public Button removeCardButton;
    public Button returnAndDeleteUsedCardButton;
    public Button phaseSwitchButton;
    public Button discardButton;
    public Button multiCardButton;
    public Button confirmMultiCardButton;
    public Button cancelMultiCardButton;
    public TMP_Text phaseText;
    public TMP_Text discardInfoText;
    public TMP_Text discardLimitText;
    /// <summary>
    /// Used in full for panel moves, hand-card removal and used-card moves; halved for list-panel,
    /// discard and offered-card moves.
    /// </summary>
    public float animationDuration = 0.5f;
    /// <summary>
    /// How many picks the list panel holds before the oldest is pushed out. SwitchPhase sets it to
    /// the hand size on entering ListCard, and the hand-limit paths set it to the number of excess
    /// cards.
    /// </summary>
    public int maxClickedCardListSize = 5;
    /// <summary>
    /// Card count the multi-card button passes to OnMultiCardButtonClick;
    /// TriggerMultiCardAcquisition takes its own count instead.
    /// </summary>
    public int numCardsToAcquire = 3;
    /// <summary>
    /// Anchored Y targets for the hand panel; MoveHandPanelDown and MoveHandPanelUp tween or snap
    /// to these.
    /// </summary>
    public float handPanelDownPositionY = -300f;
    public float handPanelUpPositionY = 200f;
    /// <summary>
    /// Start adds a Button to this panel, and that Button toggles the hand panel up and down.
    /// </summary>
    public RectTransform clickPanel;
    /// <summary>
    /// Start adds a Button to this panel that raises the phase-switch event; Update and
    /// UpdatePhaseUI set whether it is clickable.
    /// </summary>
    public RectTransform discardPanel;
    public PlayerController playerController;
    public CardTooltip cardTooltip; // CardTooltipへの参照

    public enum Phase
    {
        UseCard,
        ListCard,
        MultiCardAcquisition
    }

    public enum PanelState
    {
        Up,
        Down
    }

    /// <summary>
    /// The single object in usedCardPanel. HandleUsedCard replaces it, and
    /// DeleteUsedCardWithAnimation sets it back to null after its exit tween.
    /// </summary>
    private GameObject lastUsedCardObject;
    /// <summary>
    /// View objects for the hand, kept index-aligned with cardHandManager.handCards; every removal
    /// path removes the same index from both lists.
    /// </summary>
    private List<GameObject> cardObjects = new List<GameObject>();
    private List<Vector3> originalPositions = new List<Vector3>();
    /// <summary>
    /// Effects picked in ListCard, in pick order. clickedCardObjects gains its matching object only
    /// when the entry tween ends, so for a short time it can be shorter than this list.
    /// </summary>
    public List<CardEffect> clickedCardList = new List<CardEffect>();
    private List<GameObject> clickedCardObjects = new List<GameObject>();
    /// <summary>
    /// Mirror of clickedCardList that rejects a second pick of the same effect and keeps a picked
    /// card bright when the pointer leaves it.
    /// </summary>
    private HashSet<CardEffect> addedCards = new HashSet<CardEffect>(); // 追加されたカードを管理するセット
    /// <summary>
    /// Effects offered in MultiCardAcquisition; OnConfirmMultiCardButtonClick adds them to the
    /// hand.
    /// </summary>
    private List<CardEffect> multiCardList = new List<CardEffect>(); // Multiカードのリスト
    private List<GameObject> multiCardObjects = new List<GameObject>(); // Multiカードのオブジェクト
    private Phase currentPhase = Phase.UseCard;
    private PanelState currentPanelState = PanelState.Down;
    /// <summary>
    /// Set by the first discard-button click; the next click performs the discard. Any change to
    /// the picks clears it.
    /// </summary>
    private bool discardConfirmed = false;
    /// <summary>
    /// Set while OnDiscardButtonClick works, so repeated clicks are ignored. SwitchPhase also
    /// returns early while it is set.
    /// </summary>
    private bool isDiscarding = false;
    /// <summary>
    /// Blocks a second OnMultiCardButtonClick until confirm or cancel finishes its tween.
    /// </summary>
    private bool isMultiCardAcquiring = false;
    /// <summary>
    /// Discard mode is running. It is set both by the phase-switch path and by the hand-limit path,
    /// and UpdateDiscardButtonState only changes the button while it is set.
    /// </summary>
    private bool isDiscardEventActive = false;
    /// <summary>
    /// Forced discard because the hand is over its limit. It blocks HandlePhaseSwitchButtonClicked,
    /// and the discard button then shows only when the exact number of cards is picked.
    /// </summary>
    private bool isOverhandDiscardEventActive = false;
    /// <summary>
    /// Cards raised by pointer enter; SetPanelState lowers them all when the panel goes down.
    /// </summary>
    private HashSet<GameObject> hoveredCards = new HashSet<GameObject>();
    private Button discardPanelButton;

    public Phase CurrentPhase => currentPhase;
    public PanelState CurrentPanelState => currentPanelState;

    public event System.Action<Phase> OnPhaseChanged;
    public event System.Action<PanelState> OnPanelStateChanged;
    public event System.Action OnAddCardButtonClicked;
    public event System.Action OnRemoveCardButtonClicked;
    public event System.Action OnReturnAndDeleteUsedCardButtonClicked;
    public event System.Action OnPhaseSwitchButtonClicked;
    public event System.Action OnDiscardButtonClicked;
    public event System.Action<int> OnMultiCardButtonClicked;
    public event System.Action OnConfirmMultiCardButtonClicked; 
    public event System.Action OnCancelMultiCardButtonClicked;
    public event System.Action OnMultiCardAcquisitionStarted;
    public event System.Action OnMultiCardAcquisitionEnded;
    public event System.Action OnHandDiscardEventStarted;
    public event System.Action OnHandDiscardEventEnded; 

    /// <summary>
    /// Raises the same event as the multi-card button, but with a count chosen by the caller. The
    /// text line runs after the handlers, so it is written even when OnMultiCardButtonClick
    /// returned early.
    /// </summary>
    public void TriggerMultiCardAcquisition(int numberOfCards)
    {
        OnMultiCardButtonClicked?.Invoke(numberOfCards);
        discardLimitText.text = $"カードを{numberOfCards}枚入手します";
    }

    /// <summary>
    /// Checks the required references in order. On the first missing one it logs and returns before
    /// any listener or subscription is added, so the component then does nothing.
    /// </summary>
    void Start()
    {
        if (cardHandManager == null)
        {
            Debug.LogError("CardHandManager is not set.");
            return;
        }

        if (cardPrefab == null)
        {
            Debug.LogError("CardPrefab is not set.");
            return;
        }

        if (handPanel == null)
        {
            Debug.LogError("HandPanel is not set.");
            return;
        }

        if (clickPanel == null)
        {
            Debug.LogError("ClickPanel is not set.");
            return;
        }

        if (listCardPanel == null)
        {
            Debug.LogError("ListCardPanel is not set.");
            return;
        }

        if (multiCardPanel == null)
        {
            Debug.LogError("MultiCardPanel is not set.");
            return;
        }

        // The buttons are optional. A click only raises the matching event, and the handlers are
        // attached to those events further down.
        if (addCardButton != null)
        {
            addCardButton.onClick.AddListener(() => OnAddCardButtonClicked?.Invoke());
        }

        if (removeCardButton != null)
        {
            removeCardButton.onClick.AddListener(() => OnRemoveCardButtonClicked?.Invoke());
        }

        if (returnAndDeleteUsedCardButton != null)
        {
            returnAndDeleteUsedCardButton.onClick.AddListener(() => OnReturnAndDeleteUsedCardButtonClicked?.Invoke());
        }

        if (phaseSwitchButton != null)
        {
            phaseSwitchButton.onClick.AddListener(() => OnPhaseSwitchButtonClicked?.Invoke());
        }

        if (discardButton != null)
        {
            discardButton.onClick.AddListener(() => OnDiscardButtonClicked?.Invoke());
        }

        if (multiCardButton != null)
        {
            multiCardButton.onClick.AddListener(() => OnMultiCardButtonClicked?.Invoke(numCardsToAcquire));
        }

        if (confirmMultiCardButton != null)
        {
            confirmMultiCardButton.onClick.AddListener(() => OnConfirmMultiCardButtonClicked?.Invoke());
        }

        if (cancelMultiCardButton != null)
        {
            cancelMultiCardButton.onClick.AddListener(() => OnCancelMultiCardButtonClicked?.Invoke());
        }

        // The manager's hand events drive the redraw, the over-limit check and the used-card
        // removal. The class's own events are routed to its private handlers.
        cardHandManager.OnHandChanged += UpdateHandUI;
        cardHandManager.OnHandCountChanged += HandleHandCountChanged;
        cardHandManager.OnUsedCardDeleted += HandleUsedCardDeletion;
        OnPhaseChanged += UpdatePhaseUI;
        OnPanelStateChanged += UpdatePanelStateUI;
        OnAddCardButtonClicked += AddRandomCardToHand;
        OnRemoveCardButtonClicked += RemoveOldestCardFromHand;
        OnReturnAndDeleteUsedCardButtonClicked += () => cardHandManager.TriggerUsedCardReturnAndDeletion();
        OnPhaseSwitchButtonClicked += HandlePhaseSwitchButtonClicked;
        OnDiscardButtonClicked += OnDiscardButtonClick;
        OnMultiCardButtonClicked += OnMultiCardButtonClick;
        OnConfirmMultiCardButtonClicked += OnConfirmMultiCardButtonClick;
        OnCancelMultiCardButtonClicked += OnCancelMultiCardButtonClick;

        // Snaps the panel down without a tween, so the state is Down before any card object is
        // built.
        MoveHandPanelDown(false);

        // Rebuilds the used-card slot from saved card data when a card is already active.
        if (cardHandManager.cardData.hasActiveCard && cardHandManager.cardData.activeCard != null)
        {
            CreateUsedCardObject(cardHandManager.cardData.activeCard);
        }

        UpdateHandUI();
        UpdatePhaseUI(currentPhase);

        // The panel gets its click behaviour at runtime, so the scene does not need a Button on
        // it.
        var clickPanelButton = clickPanel.gameObject.AddComponent<Button>();
        clickPanelButton.onClick.AddListener(ToggleHandPanelPosition);

        // A second way to enter or leave the list phase, equal to phaseSwitchButton.
        discardPanelButton = discardPanel.gameObject.AddComponent<Button>();
        discardPanelButton.onClick.AddListener(() => OnPhaseSwitchButtonClicked?.Invoke());
    }

    void OnDestroy()
    {
        if (cardHandManager != null)
        {
            // Detaches from the manager so its events no longer call into this destroyed
            // component.
            cardHandManager.OnHandChanged -= UpdateHandUI;
            cardHandManager.OnHandCountChanged -= HandleHandCountChanged;
            cardHandManager.OnUsedCardDeleted -= HandleUsedCardDeletion;
        }

        if (OnPhaseChanged != null)
        {
            OnPhaseChanged -= UpdatePhaseUI;
        }

        if (OnPanelStateChanged != null)
        {
            OnPanelStateChanged -= UpdatePanelStateUI;
        }

        if (addCardButton != null)
        {
            addCardButton.onClick.RemoveListener(() => OnAddCardButtonClicked?.Invoke());
        }

        if (removeCardButton != null)
        {
            removeCardButton.onClick.RemoveListener(() => OnRemoveCardButtonClicked?.Invoke());
        }

        if (returnAndDeleteUsedCardButton != null)
        {
            returnAndDeleteUsedCardButton.onClick.RemoveListener(() => OnReturnAndDeleteUsedCardButtonClicked?.Invoke());
        }

        if (phaseSwitchButton != null)
        {
            phaseSwitchButton.onClick.RemoveListener(() => OnPhaseSwitchButtonClicked?.Invoke());
        }

        if (discardButton != null)
        {
            discardButton.onClick.RemoveListener(() => OnDiscardButtonClicked?.Invoke());
        }

        if (multiCardButton != null)
        {
            multiCardButton.onClick.RemoveListener(() => OnMultiCardButtonClicked?.Invoke(numCardsToAcquire));
        }

        if (confirmMultiCardButton != null)
        {
            confirmMultiCardButton.onClick.RemoveListener(() => OnConfirmMultiCardButtonClicked?.Invoke());
        }

        if (cancelMultiCardButton != null)
        {
            cancelMultiCardButton.onClick.RemoveListener(() => OnCancelMultiCardButtonClicked?.Invoke());
        }
    }

    void Update()
    {
        // Runs every frame, so whenever playerController is assigned it overrides the interactable
        // value that UpdatePhaseUI sets.
        if (discardPanelButton != null && playerController != null)
        {
            // The discard panel can be clicked only in the use-card phase and while no player event runs.
            discardPanelButton.interactable = !playerController.isEventActive && currentPhase == Phase.UseCard;
        }
    }

    private void HandlePhaseSwitchButtonClicked()
    {
        // During a forced discard for an over-full hand the player cannot leave the list phase
        // this way, nor leave the offered cards while new cards are being acquired.
        if (!isOverhandDiscardEventActive && currentPhase != Phase.MultiCardAcquisition)
        {
            // The phase becomes UseCard before ToggleHandPanelPosition runs, because the toggle
            // ignores calls in ListCard; the panel is up in this phase, so the toggle tweens it
            // down.
            if (currentPhase == Phase.ListCard)
            {
                isDiscardEventActive = false;
                discardConfirmed = false;
                discardButton.GetComponentInChildren<TMP_Text>().text = "捨てる";
                discardInfoText.gameObject.SetActive(false);

                ClearClickedCardList();
                currentPhase = Phase.UseCard;
                OnPhaseChanged?.Invoke(currentPhase);
                isDiscarding = false;
                ToggleHandPanelPosition();
            }
            else
            {
                // From UseCard this enters ListCard and raises the panel. Then it starts a
                // voluntary discard, in which the button shows a cancel label until a card is
                // picked.
                SwitchPhase();
                isDiscardEventActive = true;
                discardLimitText.text = $"選択されているカードを捨てます";
                discardInfoText.gameObject.SetActive(true);
                UpdateDiscardButtonState();
            }
        }
    }

    /// <summary>
    /// currentPanelState becomes Up only when the tween completes. Until then, hover and click
    /// handlers still see Down and ignore the cards.
    /// </summary>
    void MoveHandPanelUp(bool animate = true)
    {
        RectTransform rectTransform = handPanel.GetComponent<RectTransform>();
        if (animate)
        {
            rectTransform.DOAnchorPosY(handPanelUpPositionY, animationDuration).SetEase(Ease.OutBack)
                .OnComplete(() =>
                {
                    SetPanelState(PanelState.Up);
                });
        }
        else
        {
            rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x, handPanelUpPositionY);
            SetPanelState(PanelState.Up);
        }
    }

    /// <summary>
    /// Lowering the panel also leaves ListCard, either at the end of the tween or at once when not
    /// animating.
    /// </summary>
    void MoveHandPanelDown(bool animate = true)
    {
        RectTransform rectTransform = handPanel.GetComponent<RectTransform>();
        if (animate)
        {
            rectTransform.DOAnchorPosY(handPanelDownPositionY, animationDuration).SetEase(Ease.OutBack)
                .OnComplete(() =>
                {
                    SetPanelState(PanelState.Down);
                    if (currentPhase == Phase.ListCard)
                    {
                        currentPhase = Phase.UseCard;
                        OnPhaseChanged?.Invoke(currentPhase);
                    }
                });
        }
        else
        {
            rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x, handPanelDownPositionY);
            SetPanelState(PanelState.Down);
            if (currentPhase == Phase.ListCard)
            {
                currentPhase = Phase.UseCard;
                OnPhaseChanged?.Invoke(currentPhase);
            }
        }
    }

    /// <summary>
    /// Ignored in ListCard and MultiCardAcquisition. The direction comes from currentPanelState,
    /// which changes only at the end of a tween, so a second click during a move sees the old state
    /// and starts the same move again.
    /// </summary>
    void ToggleHandPanelPosition()
    {
        if (currentPhase == Phase.ListCard || currentPhase == Phase.MultiCardAcquisition)
        {
            return;
        }

        if (currentPanelState == PanelState.Up)
        {
            MoveHandPanelDown(true);
        }
        else
        {
            MoveHandPanelUp(true);
        }
    }

    private void SetPhase(Phase newPhase)
    {
        currentPhase = newPhase;
        OnPhaseChanged?.Invoke(currentPhase);
    }

    /// <summary>
    /// Going down, the hover exit runs for each raised card before currentPanelState changes,
    /// because OnPointerExit ignores calls while the state is Down. The loop iterates a copy
    /// because OnPointerExit removes entries from hoveredCards.
    /// </summary>
    private void SetPanelState(PanelState newPanelState)
    {
        if (newPanelState == PanelState.Down)
        {
            foreach (var card in new List<GameObject>(hoveredCards))
            {
                if (card == null)
                {
                    continue;
                }
                OnPointerExit(card, cardObjects.IndexOf(card));
            }
            hoveredCards.Clear();
        }

        currentPanelState = newPanelState;
        OnPanelStateChanged?.Invoke(currentPanelState);
        // Cards take clicks only while the panel is Up.
        UpdateCardInteractableState();
    }

    /// <summary>
    /// Passes the panel state to each hand card's click handler.
    /// </summary>
    private void UpdateCardInteractableState()
    {
        foreach (var cardObject in cardObjects)
        {
            CardClickHandler cardClickHandler = cardObject.GetComponent<CardClickHandler>();
            if (cardClickHandler != null)
            {
                cardClickHandler.SetInteractable(currentPanelState == PanelState.Up);
            }
        }
    }

    void AddRandomCardToHand()
    {
        cardHandManager.AddRandomCardToHand();
    }

    /// <summary>
    /// Removes the card at index 0 through the same animated path as a used card, but without
    /// recording it as used; with an empty hand it does nothing.
    /// </summary>
    void RemoveOldestCardFromHand()
    {
        if (cardHandManager.handCards.Count > 0)
        {
            RemoveCardWithAnimation(0, false);
        }
    }

    /// <summary>
    /// Flips between UseCard and ListCard; any phase other than UseCard, MultiCardAcquisition
    /// included, leads to UseCard. It raises the panel when it is down and does nothing while a
    /// discard is running.
    /// </summary>
    public void SwitchPhase()
    {
        if (isDiscarding)
        {
            return;
        }

        if (currentPanelState == PanelState.Down)
        {
            MoveHandPanelUp(true);
        }

        currentPhase = (currentPhase == Phase.UseCard) ? Phase.ListCard : Phase.UseCard;
        OnPhaseChanged?.Invoke(currentPhase);

        // ClearClickedCardList empties the pick lists only when its tweens finish. clickedCardList
        // still holds the old picks for half the animation duration.
        ClearClickedCardList();
        listCardPanel.gameObject.SetActive(currentPhase == Phase.ListCard);
        discardButton.gameObject.SetActive(currentPhase == Phase.ListCard);
        discardInfoText.gameObject.SetActive(false);

        if (currentPhase == Phase.ListCard)
        {
            // With 7 cards in hand, up to 7 cards can be picked before the oldest pick is pushed
            // out.
            maxClickedCardListSize = cardHandManager.handCards.Count;
            discardButton.gameObject.SetActive(true);
            DarkenAllCards();
        }
        else
        {
            foreach (var cardObject in clickedCardObjects)
            {
                // On leaving ListCard, the list-panel objects sink off screen and are destroyed;
                // the list itself is cleared right away.
                cardObject.transform.DOLocalMoveY(-Screen.height, animationDuration / 2).SetEase(Ease.InOutQuad)
                    .OnComplete(() => Destroy(cardObject));
            }
            clickedCardObjects.Clear();
            HighlightAllCards(); 
        }
    }

    void HandleUsedCardDeletion()
    {
        DeleteUsedCardWithAnimation();
    }

    /// <summary>
    /// Everything happens in the tween callback: the object is destroyed, the manager's used card
    /// is cleared and the hand is redrawn. If no used-card object exists, nothing is done, and
    /// ClearUsedCard is not called either.
    /// </summary>
    void DeleteUsedCardWithAnimation()
    {
        if (lastUsedCardObject != null)
        {
            lastUsedCardObject.transform.DOLocalMoveY(-Screen.height, animationDuration).SetEase(Ease.InOutQuad)
                .OnComplete(() =>
                {
                    Destroy(lastUsedCardObject);
                    lastUsedCardObject = null;
                    cardHandManager.ClearUsedCard();
                    UpdateHandUI();
                });
        }
    }

    /// <summary>
    /// Only works in UseCard and with an index inside cardObjects. The card sinks first, and the
    /// view list and the hand data are shortened only when the tween ends.
    /// </summary>
    public void RemoveCardWithAnimation(int cardIndex, bool isUsed)
    {
        if (currentPhase == Phase.ListCard || currentPhase == Phase.MultiCardAcquisition)
        {
            return;
        }

        if (cardIndex >= 0 && cardIndex < cardObjects.Count)
        {
            GameObject cardObject = cardObjects[cardIndex];
            // Clearing the hover triggers first stops pointer enter or exit from starting Y tweens
            // on the card while it sinks.
            RemoveEventTrigger(cardObject);
            cardObject.transform.DOLocalMoveY(-Screen.height, animationDuration).SetEase(Ease.InOutQuad)
                .OnComplete(() =>
                {
                    // The card is found again by its object, because cards removed meanwhile shift
                    // the indexes; a card that an earlier click already removed is skipped.
                    cardIndex = cardObjects.IndexOf(cardObject);
                    if (cardIndex < 0)
                    {
                        return;
                    }

                    // HandleUsedCard runs before the RemoveAt calls below, so handCards[cardIndex]
                    // is still the card being used.
                    if (isUsed)
                    {
                        HandleUsedCard(cardIndex);
                    }
                    else
                    {
                        Destroy(cardObject);
                    }
                    // The view list and the hand data are shortened at the same index inside
                    // OnComplete, so they stay aligned.
                    cardObjects.RemoveAt(cardIndex);
                    cardHandManager.RemoveCardFromHand(cardIndex);
                    // Survivors slide to the spacing for the shorter hand. Their click handlers
                    // then get their new indexes, because OnCardClicked uses the index a handler
                    // holds.
                    UpdateHandPositions();
                    UpdateCardIndexes();
                });
        }
    }

    /// <summary>
    /// Reads the effect before the caller removes it from the hand. An existing used-card object
    /// sinks first, and the new one is built when that tween ends; with no existing object it is
    /// built at once.
    /// </summary>
    void HandleUsedCard(int cardIndex)
    {
        if (currentPhase == Phase.ListCard || currentPhase == Phase.MultiCardAcquisition)
        {
            return;
        }

        CardEffect usedEffect = cardHandManager.handCards[cardIndex];
        
        if (lastUsedCardObject != null)
        {
            lastUsedCardObject.transform.DOLocalMoveY(-Screen.height, animationDuration).SetEase(Ease.InOutQuad)
                .OnComplete(() =>
                {
                    Destroy(lastUsedCardObject);
                    CreateUsedCardObject(usedEffect);
                });
        }
        else
        {
            CreateUsedCardObject(usedEffect);
        }
        
        // The hand object is destroyed here, so the caller only shortens the lists.
        Destroy(cardObjects[cardIndex]);
        cardHandManager.SetUsedCard(usedEffect);
    }

    /// <summary>
    /// Builds the used-card view under usedCardPanel, slides it up from one screen height below to
    /// the panel's centre, and sets up its click handler for a used card.
    /// </summary>
    void CreateUsedCardObject(CardEffect usedEffect)
    {
        lastUsedCardObject = Instantiate(cardPrefab, usedCardPanel);
        HandCardEffectView usedHandCardView = lastUsedCardObject.GetComponent<HandCardEffectView>();
        if (usedHandCardView != null)
        {
            usedHandCardView.UpdateCardEffectText(usedEffect);
        }
        else
        {
            Debug.LogError("HandCardEffectView is not found in the cardPrefab.");
        }
        lastUsedCardObject.transform.localPosition = new Vector3(0, -Screen.height, 0);
        lastUsedCardObject.transform.localScale = Vector3.one; // スケールを1に設定
        lastUsedCardObject.transform.DOLocalMove(Vector3.zero, animationDuration).SetEase(Ease.OutBack);

        CardClickHandler cardClickHandler = lastUsedCardObject.GetComponent<CardClickHandler>();
        if (cardClickHandler == null)
        {
            cardClickHandler = lastUsedCardObject.AddComponent<CardClickHandler>();
        }
        cardClickHandler.InitializeForUsedCard(this);
    }

    /// <summary>
    /// Keeps existing objects, adds objects for new hand indexes, tweens every card to its slot and
    /// destroys extras. Spacing is 0.8 card widths, squeezed when the row is too wide. Example:
    /// width 200 gives spacing 160; 5 cards need 640 in a 1000-wide panel, so startX is −320 and
    /// slots are −320 to 320. With 10 cards, 9×160 = 1440 &gt; 1000, so spacing becomes
    /// (1000−200)/9 ≈ 88.9 and centres run from −400 to 400.
    /// </summary>
    public void UpdateHandUI()
    {
        float cardWidth = cardPrefab.GetComponent<RectTransform>().rect.width;
        float panelWidth = handPanel.GetComponent<RectTransform>().rect.width;
        float spacing = cardWidth * 0.8f;
        if ((cardHandManager.handCards.Count - 1) * spacing > panelWidth)
        {
            spacing = (panelWidth - cardWidth) / (cardHandManager.handCards.Count - 1);
        }
        float startX = -((cardHandManager.handCards.Count - 1) * spacing) / 2;

        originalPositions.Clear();

        for (int i = 0; i < cardHandManager.handCards.Count; i++)
        {
            CardEffect cardEffect = cardHandManager.handCards[i];
            if (cardEffect == null)
            {
                continue; // カードエフェクトが削除されている場合はスキップ
            }

            GameObject cardObject;
            // Only indexes past the existing objects get a new object. An existing object keeps
            // the text it was built with and only has its X tweened.
            if (i >= cardObjects.Count)
            {
                cardObject = Instantiate(cardPrefab, handPanel);
                HandCardEffectView handCardView = cardObject.GetComponent<HandCardEffectView>();
                if (handCardView != null)
                {
                    handCardView.UpdateCardEffectText(cardEffect);
                }
                else
                {
                    Debug.LogError("HandCardEffectView is not found in the cardPrefab.");
                }

                cardObjects.Add(cardObject);

                CardClickHandler cardClickHandler = cardObject.GetComponent<CardClickHandler>();
                if (cardClickHandler == null)
                {
                    cardClickHandler = cardObject.AddComponent<CardClickHandler>();
                }
                cardClickHandler.Initialize(this, i, cardEffect);

                Vector3 targetPosition = new Vector3(startX + i * spacing, 0, 0);
                Vector3 startPosition = new Vector3(startX + i * spacing, -Screen.height, 0); // 画面下から登場

                cardObject.transform.localPosition = startPosition; // 画面下に初期位置を設定
                cardObject.transform.DOLocalMove(targetPosition, animationDuration).SetEase(Ease.OutBack); // 滑らかなアニメーション
            }
            else
            {
                cardObject = cardObjects[i];

                if (!cardHandManager.handCards.Contains(cardEffect))
                {
                    Debug.LogError($"Error: Card prefab generated without matching CardEffect in handCards at index {i}");
                    Destroy(cardObject);
                    continue; // カードプレハブが生成されたが、対応するCardEffectがない場合はスキップ
                }

                Vector3 newPosition = new Vector3(startX + i * spacing, 0, 0);
                cardObject.transform.DOLocalMoveX(newPosition.x, animationDuration).SetEase(Ease.OutBack);
            }

            // Binds the hover triggers again with this pass's index, because the exit handler
            // keeps the index it was given.
            originalPositions.Add(cardObject.transform.localPosition);
            AddEventTrigger(cardObject, i);
        }

        // Objects left over after the hand shrank are destroyed and removed, so the two lists end
        // the same length.
        for (int i = cardHandManager.handCards.Count; i < cardObjects.Count; i++)
        {
            Destroy(cardObjects[i]);
        }
        cardObjects.RemoveRange(cardHandManager.handCards.Count, cardObjects.Count - cardHandManager.handCards.Count);

        UpdateCardIndexes();
        UpdateDiscardButtonState();
    }

    /// <summary>
    /// Same spacing rule as UpdateHandUI, applied to the existing objects. The log line reads
    /// handCards[i] for each object, so the two lists must be the same length when this runs.
    /// </summary>
    void UpdateHandPositions()
    {
        float cardWidth = cardPrefab.GetComponent<RectTransform>().rect.width;
        float panelWidth = handPanel.GetComponent<RectTransform>().rect.width;
        float spacing = cardWidth * 0.8f;
        if ((cardHandManager.handCards.Count - 1) * spacing > panelWidth)
        {
            spacing = (panelWidth - cardWidth) / (cardHandManager.handCards.Count - 1);
        }
        float startX = -((cardHandManager.handCards.Count - 1) * spacing) / 2;

        for (int i = 0; i < cardObjects.Count; i++)
        {
            GameObject cardObject = cardObjects[i];
            Vector3 newPosition = new Vector3(startX + i * spacing, 0, 0);
            Debug.Log($"Card {cardHandManager.handCards[i].Name} animation: current position {cardObject.transform.localPosition} to target position {newPosition}");
            cardObject.transform.DOLocalMoveX(newPosition.x, animationDuration).SetEase(Ease.OutBack);
        }
    }

    /// <summary>
    /// Gives each click handler its current index and effect again; call this after any removal
    /// shifts indexes.
    /// </summary>
    private void UpdateCardIndexes()
    {
        for (int i = 0; i < cardObjects.Count; i++)
        {
            CardClickHandler cardClickHandler = cardObjects[i].GetComponent<CardClickHandler>();
            if (cardClickHandler != null)
            {
                cardClickHandler.Initialize(this, i, cardHandManager.handCards[i]);
            }
        }
    }

    /// <summary>
    /// The discard button shows in ListCard only once the picks reach the limit or a discard event
    /// is running. The offered-card panel and its confirm and cancel buttons show only in
    /// MultiCardAcquisition.
    /// </summary>
    void UpdatePhaseUI(Phase newPhase)
    {
        phaseText.text = $"Current Phase: {newPhase}";
        listCardPanel.gameObject.SetActive(newPhase == Phase.ListCard);
        discardButton.gameObject.SetActive(newPhase == Phase.ListCard && (clickedCardList.Count >= maxClickedCardListSize || isDiscardEventActive));
        discardInfoText.gameObject.SetActive(false);
        multiCardPanel.gameObject.SetActive(newPhase == Phase.MultiCardAcquisition);
        confirmMultiCardButton.gameObject.SetActive(newPhase == Phase.MultiCardAcquisition);
        cancelMultiCardButton.gameObject.SetActive(newPhase == Phase.MultiCardAcquisition);

        if (newPhase == Phase.UseCard)
        {
            HighlightAllCards(); 
        }
        else if (newPhase == Phase.ListCard)
        {
            DarkenAllCards(); 
        }

        if (discardPanelButton != null)
        {
            discardPanelButton.interactable = newPhase != Phase.ListCard && newPhase != Phase.MultiCardAcquisition;
        }
    }

    void UpdatePanelStateUI(PanelState newState)
    {
        Debug.Log($"Panel State changed to: {newState}");
    }

    /// <summary>
    /// Sizes a 2D collider to the card's rect and replaces any existing triggers, so repeated
    /// redraws do not stack listeners. The exit handler keeps the index passed here, both for
    /// sibling order and for the hand lookup.
    /// </summary>
    void AddEventTrigger(GameObject cardObject, int index)
    {
        BoxCollider2D collider = cardObject.GetComponent<BoxCollider2D>();
        if (collider == null)
        {
            collider = cardObject.AddComponent<BoxCollider2D>();

        }

        RectTransform rectTransform = cardObject.GetComponent<RectTransform>();
        collider.size = new Vector2(rectTransform.rect.width, rectTransform.rect.height);

        EventTrigger trigger = cardObject.GetComponent<EventTrigger>();
        if (trigger == null)
        {
            trigger = cardObject.AddComponent<EventTrigger>();
        }
        else
        {
            trigger.triggers.Clear();
        }

        EventTrigger.Entry pointerEnter = new EventTrigger.Entry();
        pointerEnter.eventID = EventTriggerType.PointerEnter;
        pointerEnter.callback.AddListener((eventData) => { OnPointerEnter(cardObject); });
        trigger.triggers.Add(pointerEnter);

        EventTrigger.Entry pointerExit = new EventTrigger.Entry();
        pointerExit.eventID = EventTriggerType.PointerExit;
        pointerExit.callback.AddListener((eventData) => { OnPointerExit(cardObject, index); });
        trigger.triggers.Add(pointerExit);
    }

    void RemoveEventTrigger(GameObject cardObject)
    {
        EventTrigger trigger = cardObject.GetComponent<EventTrigger>();
        if (trigger != null)
        {
            trigger.triggers.Clear();
        }
    }

    /// <summary>
    /// Ignored while the panel is Down. Otherwise the card rises 50 units, becomes bright and is
    /// drawn above its neighbours.
    /// </summary>
    void OnPointerEnter(GameObject cardObject)
    {
        if (currentPanelState == PanelState.Down)
            return;

        hoveredCards.Add(cardObject);

        HighlightCard(cardObject);
        cardObject.transform.DOLocalMoveY(50f, 0.2f).SetEase(Ease.OutBack);
        cardObject.transform.SetAsLastSibling();
    }

    /// <summary>
    /// Drops the card back to Y 0 and restores its draw order at the index bound by
    /// AddEventTrigger. In ListCard it is dimmed again unless it is picked.
    /// </summary>
    void OnPointerExit(GameObject cardObject, int index)
    {
        if (currentPanelState == PanelState.Down)
            return;

        hoveredCards.Remove(cardObject);

        if (currentPhase == Phase.ListCard && !addedCards.Contains(cardHandManager.handCards[index]))
        {
            DarkenCard(cardObject);
        }

        cardObject.transform.DOLocalMoveY(0, 0.2f).SetEase(Ease.OutBack);
        cardObject.transform.SetSiblingIndex(index);
    }

    void DarkenAllCards()
    {
        foreach (var cardObject in cardObjects)
        {
            DarkenCard(cardObject);
        }
    }

    void HighlightAllCards()
    {
        foreach (var cardObject in cardObjects)
        {
            HighlightCard(cardObject);
        }
    }

    /// <summary>
    /// Alpha on a CanvasGroup, which is added on first use, dims the whole card including its text.
    /// </summary>
    void DarkenCard(GameObject cardObject)
    {
        CanvasGroup group = cardObject.GetComponent<CanvasGroup>();
        if (group == null)
        {
            group = cardObject.AddComponent<CanvasGroup>();
        }
        group.alpha = 0.5f; // Darken the card by setting alpha to 50%
    }

    void HighlightCard(GameObject cardObject)
    {
        CanvasGroup group = cardObject.GetComponent<CanvasGroup>();
        if (group == null)
        {
            group = cardObject.AddComponent<CanvasGroup>();
        }
        group.alpha = 1f; // Reset the alpha to 100%
    }

    /// <summary>
    /// Ignored while the panel is Down. In UseCard the manager uses the card at the handler's
    /// index; in ListCard the card is picked; in MultiCardAcquisition nothing happens.
    /// </summary>
    public void OnCardClicked(CardEffect cardEffect, int index)
    {
        if (currentPanelState == PanelState.Down)
            return;

        if (currentPhase == Phase.UseCard)
        {
            cardHandManager.UseCardFromHand(index);
        }
        else if (currentPhase == Phase.ListCard)
        {
            AddCardToClickedList(cardEffect);
        }
    }

    public void OnUsedCardClicked()
    {
        cardHandManager.TriggerUsedCardReturnAndDeletion();
    }

    /// <summary>
    /// Picks work first in, first out. With a limit of 2 and picks A and B, picking C removes A and
    /// leaves B and C. A duplicate pick is ignored. The copy slides up into the list panel and
    /// joins clickedCardObjects only when its tween ends; then the row is laid out again and the
    /// hand card is made bright.
    /// </summary>
    public void AddCardToClickedList(CardEffect cardEffect)
    {
        if (currentPanelState == PanelState.Down)
            return;

        if (addedCards.Contains(cardEffect))
        {
            return;
        }

        if (clickedCardList.Count >= maxClickedCardListSize)
        {
            RemoveClickedCard(0);
        }

        clickedCardList.Add(cardEffect);
        addedCards.Add(cardEffect);
        Debug.Log("Card added to list: " + cardEffect.Name);

        GameObject cardObject = Instantiate(cardPrefab, listCardPanel);
        HandCardEffectView cardView = cardObject.GetComponent<HandCardEffectView>();
        if (cardView != null)
        {
            cardView.UpdateCardEffectText(cardEffect);
        }
        else
        {
            Debug.LogError("HandCardEffectView is not found in the cardPrefab.");
        }
        cardObject.transform.localPosition = new Vector3(0, -Screen.height, 0); // 初期位置を設定
        cardObject.transform.localScale = Vector3.one; // スケールを1に設定

        cardObject.transform.DOLocalMove(Vector3.zero, animationDuration / 2).SetEase(Ease.OutBack).OnComplete(() => {
            clickedCardObjects.Add(cardObject);

            UpdateClickedCardPositions();

            CardClickHandler cardClickHandler = cardObject.GetComponent<CardClickHandler>();
            if (cardClickHandler == null)
            {
                cardClickHandler = cardObject.AddComponent<CardClickHandler>();
            }
            cardClickHandler.InitializeForList(this, clickedCardObjects.Count - 1, cardEffect);

            UpdateHandCardState(cardEffect, true);
        });

        if (currentPhase == Phase.ListCard && clickedCardList.Count >= maxClickedCardListSize)
        {
            discardButton.gameObject.SetActive(true);
        }
        // The picks changed, so a pending confirmation is dropped and the button goes back to the
        // discard label.
        ResetDiscardState();
        UpdateDiscardButtonState();
    }

    /// <summary>
    /// Finds the first hand index that holds this effect by reference and sets the alpha on the
    /// object at the same index in cardObjects.
    /// </summary>
    private void UpdateHandCardState(CardEffect cardEffect, bool isHighlighted)
    {
        for (int i = 0; i < cardHandManager.handCards.Count; i++)
        {
            if (cardHandManager.handCards[i] == cardEffect)
            {
                GameObject cardObject = cardObjects[i];
                if (isHighlighted)
                {
                    HighlightCard(cardObject);
                }
                else
                {
                    DarkenCard(cardObject);
                }
                break;
            }
        }
    }

    /// <summary>
    /// The pick leaves both lists and the set at once; the object sinks, and when it is gone the
    /// row is laid out again and the hand card is dimmed. Outside a discard event, dropping below
    /// the limit hides the discard button.
    /// </summary>
    public void RemoveClickedCard(int cardIndex)
    {
        if (cardIndex >= 0 && cardIndex < clickedCardObjects.Count)
        {
            GameObject cardObject = clickedCardObjects[cardIndex];
            clickedCardObjects.RemoveAt(cardIndex);

            CardEffect cardEffect = clickedCardList[cardIndex];
            clickedCardList.RemoveAt(cardIndex);
            addedCards.Remove(cardEffect);

            cardObject.transform.DOLocalMoveY(-Screen.height, animationDuration / 2).SetEase(Ease.InOutQuad)
                .OnComplete(() =>
                {
                    Destroy(cardObject);

                    UpdateClickedCardPositions();
                    UpdateCardIndexesForList();

                    UpdateHandCardState(cardEffect, false);
                });

            if (currentPhase == Phase.ListCard && clickedCardList.Count < maxClickedCardListSize && !isDiscardEventActive)
            {
                discardButton.gameObject.SetActive(false);
            }
            ResetDiscardState();
            UpdateDiscardButtonState();
        }
    }

    /// <summary>
    /// All sinking tweens are joined so they run together. The hand cards are dimmed and the lists
    /// emptied only when the whole sequence completes.
    /// </summary>
    void ClearClickedCardList()
    {
        Sequence sequence = DOTween.Sequence();
        foreach (var cardObject in clickedCardObjects)
        {
            sequence.Join(cardObject.transform.DOLocalMoveY(-Screen.height, animationDuration / 2).SetEase(Ease.InOutQuad)
                .OnComplete(() => Destroy(cardObject)));
        }
        sequence.OnComplete(() => {
            foreach (var cardEffect in clickedCardList)
            {
                UpdateHandCardState(cardEffect, false);
            }

            clickedCardObjects.Clear();
            clickedCardList.Clear();
            addedCards.Clear();
            UpdateDiscardButtonState(); 
        });
        sequence.Play();
    }

    /// <summary>
    /// Spaces picked copies 1.2 card widths apart around the centre. Example: width 100 with 3
    /// picks gives spacing 120, startX −120 and slots −120, 0 and 120. The slot count comes from
    /// clickedCardList, but the objects moved come from clickedCardObjects.
    /// </summary>
    void UpdateClickedCardPositions()
    {
        float cardWidth = cardPrefab.GetComponent<RectTransform>().rect.width;
        float panelWidth = listCardPanel.GetComponent<RectTransform>().rect.width;
        float spacing = cardWidth * 1.2f;
        if ((clickedCardList.Count - 1) * spacing > panelWidth)
        {
            spacing = (panelWidth - cardWidth) / (clickedCardList.Count - 1);
        }
        float startX = -((clickedCardList.Count - 1) * spacing) / 2;

        Sequence sequence = DOTween.Sequence();
        for (int i = 0; i < clickedCardObjects.Count; i++)
        {
            GameObject cardObject = clickedCardObjects[i];
            Vector3 targetPosition = new Vector3(startX + i * spacing, 0, 0);
            sequence.Join(cardObject.transform.DOLocalMoveX(targetPosition.x, animationDuration / 2).SetEase(Ease.OutBack));
        }
        sequence.OnComplete(() => UpdateCardIndexesForList());
    }

    /// <summary>
    /// Matches clickedCardObjects[i] with clickedCardList[i], so both lists must line up when this
    /// runs.
    /// </summary>
    private void UpdateCardIndexesForList()
    {
        for (int i = 0; i < clickedCardObjects.Count; i++)
        {
            CardClickHandler cardClickHandler = clickedCardObjects[i].GetComponent<CardClickHandler>();
            if (cardClickHandler != null)
            {
                cardClickHandler.InitializeForList(this, i, clickedCardList[i]);
            }
        }
    }

    /// <summary>
    /// Which branch runs depends on the button label and discardConfirmed. The cancel label ends
    /// the discard event and returns to UseCard. The first discard click asks for confirmation, for
    /// example reporting 2 cards. The click after that removes the picked cards from the hand and
    /// animates them out.
    /// </summary>
    private void OnDiscardButtonClick()
    {
        if (isDiscarding)
        {
            return;
        }

        isDiscarding = true;

        // UpdateDiscardButtonState shows this label when a discard event is running and no card is
        // picked.
        if (discardButton.GetComponentInChildren<TMP_Text>().text == "キャンセル")
        {
            isDiscardEventActive = false;
            OnHandDiscardEventEnded?.Invoke();

            discardConfirmed = false;
            discardButton.GetComponentInChildren<TMP_Text>().text = "捨てる";
            discardInfoText.gameObject.SetActive(false);

            ClearClickedCardList();
            currentPhase = Phase.UseCard;
            OnPhaseChanged?.Invoke(currentPhase);
            // isDiscarding is cleared before the panel toggle; the phase is already UseCard, so
            // the toggle is allowed and lowers the panel.
            isDiscarding = false;
            ToggleHandPanelPosition();
        }
        else if (!discardConfirmed)
        {
            discardButton.GetComponentInChildren<TMP_Text>().text = "確認";
            discardInfoText.text = $"{clickedCardList.Count}枚のカードを捨てます";
            discardInfoText.gameObject.SetActive(true);
            discardConfirmed = true;
            discardButton.interactable = false;
            discardButton.interactable = true;
            isDiscarding = false;
        }
        else
        {
            Sequence sequence = DOTween.Sequence();
            // Each pick is looked up by IndexOf and removed from both lists at once, so the next
            // lookup sees the shifted indexes. Example: hand A,B,C,D with picks D,B removes index
            // 3 to leave A,B,C, then index 1 to leave A,C. A pick no longer in the hand is
            // skipped.
            foreach (var cardEffect in clickedCardList)
            {
                int cardIndex = cardHandManager.handCards.IndexOf(cardEffect);
                if (cardIndex != -1)
                {
                    GameObject cardObject = cardObjects[cardIndex];
                    cardObjects.RemoveAt(cardIndex);
                    cardHandManager.RemoveCardFromHand(cardIndex);
                    sequence.Join(cardObject.transform.DOLocalMoveY(-Screen.height, animationDuration / 2).SetEase(Ease.InOutQuad)
                        .OnComplete(() => Destroy(cardObject)));
                }
            }

            // Once the sinking ends, the picks are cleared and the button reset; a second sequence
            // then returns to UseCard, lays out the hand, ends both discard flags and lowers the
            // panel.
            sequence.OnComplete(() =>
            {
                ClearClickedCardList();
                discardButton.GetComponentInChildren<TMP_Text>().text = "捨てる";
                discardInfoText.text = "";
                discardInfoText.gameObject.SetActive(false);
                discardConfirmed = false;

                Sequence finalSequence = DOTween.Sequence();
                foreach (var cardObject in clickedCardObjects)
                {
                    finalSequence.Join(cardObject.transform.DOLocalMoveY(-Screen.height, animationDuration / 2).SetEase(Ease.InOutQuad)
                        .OnComplete(() => Destroy(cardObject)));
                }
                finalSequence.OnComplete(() =>
                {
                    clickedCardObjects.Clear();
                    currentPhase = Phase.UseCard;
                    OnPhaseChanged?.Invoke(currentPhase);
                    UpdateHandPositions();
                    UpdateCardIndexes();
                    discardLimitText.gameObject.SetActive(false);

                    isDiscardEventActive = false;
                    isOverhandDiscardEventActive = false;
                    OnHandDiscardEventEnded?.Invoke();

                    ToggleHandPanelPosition(); 
                    
                });
                finalSequence.Play();

                // isDiscarding is cleared right after finalSequence starts, not when it finishes.
                isDiscarding = false;
            });

            sequence.Play();
            discardButton.interactable = false;
            discardButton.interactable = true;
        }
    }

    /// <summary>
    /// Ignored in ListCard or while an acquisition runs. Otherwise it enters MultiCardAcquisition,
    /// destroys any old offered objects and draws numberOfCards random effects. A count of 0 or
    /// less still enters the phase, but with nothing offered.
    /// </summary>
    private void OnMultiCardButtonClick(int numberOfCards)
    {
        if (currentPhase == Phase.ListCard || isMultiCardAcquiring)
        {
            return;
        }

        isMultiCardAcquiring = true;
        OnMultiCardAcquisitionStarted?.Invoke();

        if (!multiCardPanel.gameObject.activeSelf)
        {
            multiCardPanel.gameObject.SetActive(true);
        }

        currentPhase = Phase.MultiCardAcquisition; 
        OnPhaseChanged?.Invoke(currentPhase);
        multiCardList.Clear();

        foreach (var cardObject in multiCardObjects)
        {
            Destroy(cardObject);
        }
        multiCardObjects.Clear();

        for (int i = 0; i < numberOfCards; i++)
        {
            CardEffect cardEffect = cardHandManager.GetRandomCardEffect();
            multiCardList.Add(cardEffect);
        }

        UpdateMultiCardPanel();
    }

    private void OnConfirmMultiCardButtonClick()
    {
        // A second click while the offered cards are leaving finds the list already taken.
        if (multiCardList.Count == 0)
        {
            return;
        }

        // Every offered effect goes into the hand data before any tween starts. Clearing the list
        // right after makes a repeated click return at the guard above.
        Sequence sequence = DOTween.Sequence();
        foreach (var cardEffect in multiCardList)
        {
            cardHandManager.AddCardToHand(cardEffect);
        }
        multiCardList.Clear();

        foreach (var cardObject in multiCardObjects)
        {
            sequence.Join(cardObject.transform.DOLocalMoveY(-Screen.height, animationDuration / 2).SetEase(Ease.InOutQuad)
                .OnComplete(() => Destroy(cardObject)));
        }

        // After the offered cards leave, the hand is redrawn and CheckHandLimit may start a forced
        // discard. Only after that do the acquiring flag and the ended event mark the acquisition
        // as done.
        sequence.OnComplete(() =>
        {
            multiCardList.Clear();
            multiCardObjects.Clear();
            currentPhase = Phase.UseCard;
            OnPhaseChanged?.Invoke(currentPhase);
            UpdateHandUI();
            CheckHandLimit();
            isMultiCardAcquiring = false;
            OnMultiCardAcquisitionEnded?.Invoke();
            
        });

        sequence.Play();
    }

    /// <summary>
    /// Drops the offered cards without adding them to the hand. There is no guard, so every click
    /// starts a new set of tweens on the same objects.
    /// </summary>
    private void OnCancelMultiCardButtonClick()
    {
        Sequence sequence = DOTween.Sequence();
        foreach (var cardObject in multiCardObjects)
        {
            sequence.Join(cardObject.transform.DOLocalMoveY(-Screen.height, animationDuration / 2).SetEase(Ease.InOutQuad)
                .OnComplete(() => Destroy(cardObject)));
        }

        sequence.OnComplete(() =>
        {
            multiCardList.Clear();
            multiCardObjects.Clear();
            currentPhase = Phase.UseCard;
            OnPhaseChanged?.Invoke(currentPhase);
            isMultiCardAcquiring = false;
            OnMultiCardAcquisitionEnded?.Invoke();
        });

        sequence.Play();
    }

    /// <summary>
    /// Builds one object per offered effect, using the same 1.2-width spacing rule as the list
    /// panel; each slides up from one screen height below its slot.
    /// </summary>
    private void UpdateMultiCardPanel()
    {
        float cardWidth = cardPrefab.GetComponent<RectTransform>().rect.width;
        float panelWidth = multiCardPanel.GetComponent<RectTransform>().rect.width;
        float spacing = cardWidth * 1.2f;
        if ((multiCardList.Count - 1) * spacing > panelWidth)
        {
            spacing = (panelWidth - cardWidth) / (multiCardList.Count - 1);
        }
        float startX = -((multiCardList.Count - 1) * spacing) / 2;

        for (int i = 0; i < multiCardList.Count; i++)
        {
            CardEffect cardEffect = multiCardList[i];
            GameObject cardObject = Instantiate(cardPrefab, multiCardPanel);
            HandCardEffectView cardView = cardObject.GetComponent<HandCardEffectView>();
            if (cardView != null)
            {
                cardView.UpdateCardEffectText(cardEffect);
            }
            else
            {
                Debug.LogError("HandCardEffectView is not found in the cardPrefab.");
            }
            Vector3 startPosition = new Vector3(startX + i * spacing, -Screen.height, 0);
            cardObject.transform.localPosition = startPosition;
            cardObject.transform.localScale = Vector3.one; // スケールを1に設定
            Vector3 targetPosition = new Vector3(startX + i * spacing, 0, 0);
            cardObject.transform.DOLocalMove(targetPosition, animationDuration).SetEase(Ease.OutBack); // 画面内にスライドして登場
            multiCardObjects.Add(cardObject);
        }
    }

    /// <summary>
    /// Forces a discard. It enters ListCard if needed, then sets the limit to the number of excess
    /// cards: a hand of 9 with a limit of 7 must pick exactly 2. With no excess, the limit stays at
    /// the hand size set by SwitchPhase.
    /// </summary>
    public void OnDiscardEventTriggered()
    {
        if (currentPhase != Phase.ListCard)
        {
            SwitchPhase();
        }

        int cardsToDiscard = cardHandManager.GetCurrentHandCount() - cardHandManager.playerStatusData.hand;
        if (cardsToDiscard > 0)
        {
            maxClickedCardListSize = cardsToDiscard; 
            discardLimitText.text = $"手札がいっぱいです。{cardsToDiscard}枚捨ててください";
        }

        discardLimitText.gameObject.SetActive(true);
        // Hidden here; UpdateDiscardButtonState shows it again only when the exact number of cards
        // is picked.
        discardButton.gameObject.SetActive(false);

        isOverhandDiscardEventActive = true; 
        isDiscardEventActive = true;
        UpdateDiscardButtonState();
        OnHandDiscardEventStarted?.Invoke(); 
    }

    /// <summary>
    /// Starts the forced discard only when the hand count exceeds the player's hand limit.
    /// </summary>
    private void CheckHandLimit()
    {
        if (cardHandManager.GetCurrentHandCount() - cardHandManager.playerStatusData.hand > 0)
        {
            OnDiscardEventTriggered(); 
        }
    }

    /// <summary>
    /// Called with the new hand count. In ListCard during a discard event it first sets the button
    /// for the current picks and then still recomputes the excess. Otherwise, a count at or below
    /// the limit ends here. Example: 8 cards with a limit of 7 sets the limit to 1, shows the
    /// message and enters ListCard.
    /// </summary>
    private void HandleHandCountChanged(int currentHandCount)
    {
        if (currentPhase == Phase.ListCard && isDiscardEventActive)
        {
            discardButton.gameObject.SetActive(clickedCardList.Count == maxClickedCardListSize);
        }
        else if (currentHandCount <= cardHandManager.playerStatusData.hand)
        {
            return;
        }

        int cardsToDiscard = currentHandCount - cardHandManager.playerStatusData.hand;
        if (cardsToDiscard > 0)
        {
            maxClickedCardListSize = cardsToDiscard;
            discardLimitText.text = $"手札がいっぱいです。{cardsToDiscard}枚捨ててください";
            discardLimitText.gameObject.SetActive(true);

            if (currentPhase != Phase.ListCard)
            {
                SwitchPhase();
            }
        }

        UpdateDiscardButtonState();
    }

    /// <summary>
    /// Drops a pending confirmation, if any, and restores the discard label and hides the info
    /// text.
    /// </summary>
    void ResetDiscardState()
    {
        if (discardConfirmed)
        {
            discardConfirmed = false;
            discardButton.GetComponentInChildren<TMP_Text>().text = "捨てる";
            discardInfoText.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Works only during a discard event. The label reads cancel with no picks and discard
    /// otherwise. In a forced discard the button shows only when the picks equal the limit; in a
    /// voluntary one it always shows.
    /// </summary>
    void UpdateDiscardButtonState()
    {
        if (!isDiscardEventActive )
        {
            return;
        }

        discardButton.GetComponentInChildren<TMP_Text>(true).text = (clickedCardList.Count == 0) ? "キャンセル" : "捨てる";

        discardButton.gameObject.SetActive(isOverhandDiscardEventActive ? clickedCardList.Count == maxClickedCardListSize : true);
    }
}
