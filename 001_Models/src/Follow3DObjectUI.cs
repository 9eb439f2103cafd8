/*
 * Positions stage markers over 3D world-map targets and swaps each marker between a large and a
 * small variant using DOTween fades and scales. Start fills in each entry's text and button
 * references and writes labels such as "１-３". Each frame, Update picks a mode from the
 * WorldMapCameraController. When distant-focused it hides everything, during event focus it
 * enlarges the clicked marker, and otherwise it scales markers by the orthographic zoom. The
 * clicked marker comes from UIElementClickDetector.activeElement, and UpdateUIState lets the click
 * path apply the same large/small choice at once. Locked entries are never given the
 * small-to-large transition.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;

public class Follow3DObjectUI : MonoBehaviour
{
    public Camera uiCamera;
    public UIElement[] uiElements;
    public WorldMapCameraController mapCameraController;
    public UIElementClickDetector uiElementClickDetector;
    /// <summary>
    /// Becomes the first half of every stage label; the second half is the entry's index plus one.
    /// </summary>
    public int worldNumber = 1;
    /// <summary>
    /// maxScale and minScale bound the zoom-driven scale in free mode; minScale is also the size of
    /// unselected markers during event focus.
    /// </summary>
    public float maxScale = 1.0f;
    public float minScale = 0.5f;
    public float eventScale = 1.5f;
    /// <summary>
    /// Seconds per fade/scale half; a full swap between variants takes twice this, because the
    /// incoming half starts when the outgoing half ends.
    /// </summary>
    public float fadeDuration = 0.5f;

    /// <summary>
    /// One marker: targetTransform is the 3D point it follows, centerCanvasObject is the
    /// RectTransform moved to that point's screen position, and uiElement and smallScaleUIElement
    /// are its large and small variants. uiText, smallScaleText and uiButton are overwritten in
    /// Start.
    /// </summary>
    [System.Serializable]
    public class UIElement
    {
        public Transform targetTransform;
        public RectTransform centerCanvasObject;
        public RectTransform uiElement;
        public RectTransform smallScaleUIElement;
        public RectTransform lockUIElement; // 鍵UIエレメント
        public TMP_Text uiText;
        public TMP_Text smallScaleText;
        public Button uiButton;
        public bool isUnlocked; // 鍵UIエレメントの制御
    }

    void Start()
    {
        InitializeUIElements();
        UpdateUIElementTexts();
    }

    /// <summary>
    /// Must run before UpdateUIElementTexts, which writes into the text references found here; the
    /// large variant's button starts hidden and is only shown for the selected marker.
    /// </summary>
    void InitializeUIElements()
    {
        foreach (var uiElement in uiElements)
        {
            if (uiElement.uiElement != null)
            {
                uiElement.uiText = uiElement.uiElement.GetComponentInChildren<TMP_Text>();
                uiElement.uiButton = uiElement.uiElement.GetComponentInChildren<Button>();

                if (uiElement.uiButton != null)
                {
                    uiElement.uiButton.gameObject.SetActive(false);
                }
            }

            if (uiElement.smallScaleUIElement != null)
            {
                uiElement.smallScaleText = uiElement.smallScaleUIElement.GetComponentInChildren<TMP_Text>();
            }

            if (uiElement.lockUIElement != null)
            {
                uiElement.lockUIElement.gameObject.SetActive(!uiElement.isUnlocked);
            }
        }
    }

    void UpdateUIElementTexts()
    {
        for (int i = 0; i < uiElements.Length; i++)
        {
            // Labels are 1-based: with worldNumber 2, index 0 becomes "２-１" and index 4 becomes
            // "２-５"; the hyphen stays half-width.
            int stageNumber = i + 1;
            string stageText = ToFullWidthNumber(worldNumber) + "-" + ToFullWidthNumber(stageNumber);

            if (uiElements[i].uiText != null)
            {
                uiElements[i].uiText.text = stageText;
            }

            if (uiElements[i].smallScaleText != null)
            {
                uiElements[i].smallScaleText.text = stageText;
            }
        }
    }

    string ToFullWidthNumber(int number)
    {
        string fullWidthNumber = "";
        string numberString = number.ToString();
        foreach (char c in numberString)
        {
            // Fullwidth digits from U+FF10 follow the same order as ASCII '0' to '9', so
            // offsetting by the digit value maps each digit of a non-negative number: 12 gives
            // "１２".
            fullWidthNumber += (char)('\uFF10' + (c - '0'));
        }
        return fullWidthNumber;
    }

    void Update()
    {
        if (mapCameraController == null)
        {
            Debug.LogError("mapCameraController is null");
            return;
        }

        if (uiElementClickDetector == null)
        {
            Debug.LogError("uiElementClickDetector is null");
        }

        if (mapCameraController.IsDistantFocused())
        {
            foreach (var uiElement in uiElements)
            {
                if (uiElement == null)
                {
                    Debug.LogError("UIElement is null in uiElements array");
                    continue;
                }
                // Fades and scales the whole anchor to zero and then deactivates it; only the
                // free-mode branch reactivates it, through SmoothShowUI.
                SmoothHideUI(uiElement.centerCanvasObject);
            }
        }
        else if (mapCameraController.IsEventFocusActive())
        {
            foreach (var uiElement in uiElements)
            {
                if (uiElement == null)
                {
                    Debug.LogError("UIElement is null in uiElements array");
                    continue;
                }

                if (uiElement.targetTransform != null)
                {
                    if (uiElement.lockUIElement != null)
                    {
                        uiElement.lockUIElement.gameObject.SetActive(!uiElement.isUnlocked);
                    }

                    if (uiElement.isUnlocked)
                    {
                        // A marker counts as selected when its large RectTransform is the one held
                        // in the detector's activeElement; it grows to eventScale, is drawn above
                        // its siblings and gets its button. If the detector is missing, every
                        // unlocked marker takes the shrinking branch.
                        if (uiElementClickDetector != null && uiElementClickDetector.activeElement.uiElement == uiElement.uiElement)
                        {
                            if (uiElement.smallScaleUIElement != null)
                            {
                                SmoothTransitionFromSmallToLarge(uiElement.smallScaleUIElement, uiElement.uiElement, eventScale);
                            }
                            uiElement.uiElement.SetAsLastSibling();

                            if (uiElement.uiButton != null)
                            {
                                uiElement.uiButton.gameObject.SetActive(true);
                            }
                        }
                        else if (uiElement.smallScaleUIElement != null)
                        {
                            SmoothTransitionFromLargeToSmall(uiElement.uiElement, uiElement.smallScaleUIElement, minScale);
                        }
                    }

                    Vector3 screenPos = uiCamera.WorldToScreenPoint(uiElement.targetTransform.position);
                    uiElement.centerCanvasObject.position = screenPos;
                }
            }
        }
        else
        {
            foreach (var uiElement in uiElements)
            {
                if (uiElement.targetTransform != null)
                {
                    if (uiElement.lockUIElement != null)
                    {
                        uiElement.lockUIElement.gameObject.SetActive(!uiElement.isUnlocked);
                    }

                    if (uiElement.uiButton != null)
                    {
                        uiElement.uiButton.gameObject.SetActive(false);
                    }

                    // Free mode reshows the anchor at scale 1 and hides buttons, so a selection
                    // made during event focus leaves no live button behind.
                    SmoothShowUI(uiElement.centerCanvasObject, 1.0f);

                    Vector3 screenPos = uiCamera.WorldToScreenPoint(uiElement.targetTransform.position);
                    uiElement.centerCanvasObject.position = screenPos;

                    float currentZoom = mapCameraController.virtualCamera.m_Lens.OrthographicSize;
                    // Mathf.Lerp clamps its factor to 0..1, so zoom outside minZoom..maxZoom gives
                    // maxScale or minScale. With the defaults 1.0 and 0.5, an orthographic size
                    // halfway between minZoom and maxZoom gives factor 0.5 and scale 0.75.
                    float scale = Mathf.Lerp(maxScale, minScale, (currentZoom - mapCameraController.minZoom) / (mapCameraController.maxZoom - mapCameraController.minZoom));

                    // Large is chosen once scale is at least half the range above minScale: 0.75 -
                    // 0.5 = 0.25 >= 0.25 picks large, and anything below 0.75 picks small. Locked
                    // markers always take the small branch, and either variant is tweened to the
                    // computed scale.
                    if (Mathf.Abs(scale - minScale) >= (maxScale - minScale) / 2 && uiElement.isUnlocked)
                    {
                        if (uiElement.smallScaleUIElement != null)
                        {
                            SmoothTransitionFromSmallToLarge(uiElement.smallScaleUIElement, uiElement.uiElement, scale);
                        }
                    }
                    else
                    {
                        if (uiElement.smallScaleUIElement != null)
                        {
                            SmoothTransitionFromLargeToSmall(uiElement.uiElement, uiElement.smallScaleUIElement, scale);
                        }
                    }
                }
            }
        }
    }




    /// <summary>
    /// The outgoing small variant fades and scales to zero. AppendCallback then activates the large
    /// one, and the following Joins start at that point. OnComplete belongs to the whole sequence,
    /// so the small variant is deactivated only after both halves end.
    /// </summary>
    void SmoothTransitionFromSmallToLarge(RectTransform smallUI, RectTransform largeUI, float largeScale)
    {
        CanvasGroup smallCanvasGroup = GetOrAddCanvasGroup(smallUI);
        CanvasGroup largeCanvasGroup = GetOrAddCanvasGroup(largeUI);

        DOTween.Kill(smallUI);
        DOTween.Kill(largeUI);

        Sequence transitionSequence = DOTween.Sequence()
            .Append(smallCanvasGroup.DOFade(0f, fadeDuration))
            .Join(smallUI.DOScale(Vector3.zero, fadeDuration))
            .OnComplete(() => smallUI.gameObject.SetActive(false));

        transitionSequence.AppendCallback(() => largeUI.gameObject.SetActive(true))
            .Join(largeCanvasGroup.DOFade(1f, fadeDuration))
            .Join(largeUI.DOScale(Vector3.one * largeScale, fadeDuration));
    }

    /// <summary>
    /// Mirror of SmoothTransitionFromSmallToLarge: the large variant shrinks and is deactivated at
    /// the end, while the small one is activated and scaled to smallScale.
    /// </summary>
    void SmoothTransitionFromLargeToSmall(RectTransform largeUI, RectTransform smallUI, float smallScale)
    {
        CanvasGroup largeCanvasGroup = GetOrAddCanvasGroup(largeUI);
        CanvasGroup smallCanvasGroup = GetOrAddCanvasGroup(smallUI);

        DOTween.Kill(largeUI);
        DOTween.Kill(smallUI);

        Sequence transitionSequence = DOTween.Sequence()
            .Append(largeCanvasGroup.DOFade(0f, fadeDuration))
            .Join(largeUI.DOScale(Vector3.zero, fadeDuration))
            .OnComplete(() => largeUI.gameObject.SetActive(false));

        transitionSequence.AppendCallback(() => smallUI.gameObject.SetActive(true))
            .Join(smallCanvasGroup.DOFade(1f, fadeDuration))
            .Join(smallUI.DOScale(Vector3.one * smallScale, fadeDuration));
    }

    /// <summary>
    /// Activates the object before the tween so the fade-in is visible; unlike SmoothHideUI,
    /// nothing waits for completion.
    /// </summary>
    void SmoothShowUI(RectTransform uiElement, float scale)
    {
        DOTween.Kill(uiElement);
        uiElement.gameObject.SetActive(true);
        CanvasGroup canvasGroup = GetOrAddCanvasGroup(uiElement);

        Sequence showSequence = DOTween.Sequence();
        showSequence.Join(canvasGroup.DOFade(1f, fadeDuration));
        showSequence.Join(uiElement.DOScale(Vector3.one * scale, fadeDuration));
    }

    void SmoothHideUI(RectTransform uiElement)
    {
        DOTween.Kill(uiElement);
        CanvasGroup canvasGroup = GetOrAddCanvasGroup(uiElement);

        Sequence hideSequence = DOTween.Sequence()
            .Join(canvasGroup.DOFade(0f, fadeDuration))
            .Join(uiElement.DOScale(Vector3.zero, fadeDuration))
            .OnComplete(() => uiElement.gameObject.SetActive(false));
    }

    /// <summary>
    /// A CanvasGroup added here starts at alpha 0, so a variant seen for the first time fades in
    /// from invisible; an existing group keeps its current alpha.
    /// </summary>
    CanvasGroup GetOrAddCanvasGroup(RectTransform uiElement)
    {
        CanvasGroup canvasGroup = uiElement.GetComponent<CanvasGroup>();
        if (canvasGroup == null)
        {
            canvasGroup = uiElement.gameObject.AddComponent<CanvasGroup>();
            canvasGroup.alpha = 0f;
        }
        return canvasGroup;
    }

    /// <summary>
    /// Applies a click's selection immediately, matching by the large RectTransform. A null
    /// activeElement shrinks every unlocked marker and hides its button. Locked markers and those
    /// without a targetTransform are not resized or moved, but every lock icon is refreshed.
    /// </summary>
    public void UpdateUIState(UIElementClickDetector.ClickableUIElement activeElement)
    {
        foreach (var uiElement in uiElements)
        {
            if (uiElement.targetTransform != null && uiElement.isUnlocked)
            {
                if (activeElement != null && activeElement.uiElement == uiElement.uiElement)
                {
                    if (uiElement.smallScaleUIElement != null)
                    {
                        SmoothTransitionFromSmallToLarge(uiElement.smallScaleUIElement, uiElement.uiElement, eventScale);
                    }
                    uiElement.uiElement.SetAsLastSibling();

                    if (uiElement.uiButton != null)
                    {
                        uiElement.uiButton.gameObject.SetActive(true);
                    }
                }
                else
                {
                    if (uiElement.smallScaleUIElement != null)
                    {
                        SmoothTransitionFromLargeToSmall(uiElement.uiElement, uiElement.smallScaleUIElement, minScale);
                    }
                    if (uiElement.uiButton != null)
                    {
                        uiElement.uiButton.gameObject.SetActive(false);
                    }
                }

                Vector3 screenPos = uiCamera.WorldToScreenPoint(uiElement.targetTransform.position);
                uiElement.centerCanvasObject.position = screenPos;
            }

            if (uiElement.lockUIElement != null)
            {
                uiElement.lockUIElement.gameObject.SetActive(!uiElement.isUnlocked);
            }
        }
    }
}
