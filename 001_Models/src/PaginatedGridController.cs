/*
 * Shows a paged grid of element prefabs grouped into named sets, browsed with buttons or arrow
 * keys. UpdateGrid rebuilds the current page and unlocks only elements whose name appears in
 * CompletedAnimationsData. Clicking an unlocked element sends its name as a Fungus message and
 * toggles targetObject, and arrow navigation pauses while targetObject is hidden. Escape opens a
 * menu; its Yes button fades out and loads the Room scene, and No closes it.
 */
using System.Collections;
using System.Collections.Generic;
using Fungus;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PaginatedGridController : MonoBehaviour
{
    [System.Serializable]
    public class PageSet
    {
        public string setName;
        public List<GameObject> elements;
        public int elementsPerPage;
        public Vector2 spacing;
    }

    public Transform gridLayout;
    public GridLayoutGroup gridLayoutGroup;
    public Button nextPageButton;
    public Button previousPageButton;
    public TextMeshProUGUI pageText;
    public TextMeshProUGUI bookText;
    public GameObject targetObject;
    public Flowchart flowchart;
    [Header("UI Elements")]
    public List<PageSet> pageSets = new List<PageSet>();
    /// <summary>
    /// Zero-based page within the current set. It is reset to 0 whenever the set changes.
    /// </summary>
    private int currentPageIndex = 0;
    private int currentSetIndex = 0;
    public AnimatorToggleController animatorToggleController;
    public CompletedAnimationsData completedAnimationsData;
    [Header("Menu Elements")]
    public GameObject menuObject;
    public Button yesButton;
    public Button noButton;
    public FadeInOut fadeInOut;

    
    /// <summary>
    /// These three flags gate Update. Escape needs control enabled, and arrow navigation needs
    /// control enabled, targetObject shown and the menu closed.
    /// </summary>
    private bool isMenuActive = false;
    private bool isControlEnabled = true;
    private bool isTargetObjectActive = true;

    void Start()
    {
        // Listeners are added only here. Calling SetupButtons again would stack duplicate
        // handlers.
        SetupButtons();
        UpdateGrid();
        menuObject.SetActive(false); // Start with the menu UI hidden
    }

    void Update()
    {
        // Handle Esc key press to toggle the menu visibility
        if (isControlEnabled && Input.GetKeyDown(KeyCode.Escape))
        {
            // ToggleMenu disables control when it opens the menu. Escape then stops working, so
            // only the No button closes the menu.
            ToggleMenu();
        }

        // Only handle arrow key presses if control is enabled, and the target object is active
        if (isControlEnabled && isTargetObjectActive && !isMenuActive)
        {
            HandlePageNavigation();
            HandleBookNavigation();
        }
    }

    void ToggleMenu()
    {
        isMenuActive = !isMenuActive; // Toggle the menu active state
        menuObject.SetActive(isMenuActive); // Enable or disable the menu based on isMenuActive

        // Enable or disable all designated controls based on the menu state
        ToggleControl(!isMenuActive);
    }

    void SetupButtons()
    {
        nextPageButton.onClick.AddListener(GoToNextPage);
        previousPageButton.onClick.AddListener(GoToPreviousPage);

        // Set up the "Yes" button
        yesButton.onClick.AddListener(() => 
        {
            // Each click starts its own fade coroutine, and the scene loads only after Fade
            // reports completion.
            StartCoroutine(WaitForFadeOutAndLoadScene("Room"));
        });

        // Set up the "No" button
        noButton.onClick.AddListener(() => 
        {
            ToggleMenu(); // Hide the menu UI
        });
    }

    private IEnumerator WaitForFadeOutAndLoadScene(string sceneName)
    {
        // フェードアウトが完了するまで待つ
        while (!fadeInOut.Fade(true, 1))
        {
            yield return null;
        }

        // フェードアウトが完了したらシーンをロード
        UnityEngine.SceneManagement.SceneManager.LoadScene(sceneName);
    }

    void UpdateGrid()
    {
        ClearGrid();

        // pageSets must hold at least one set, because Start calls this with currentSetIndex 0.
        PageSet currentSet = pageSets[currentSetIndex];
        // With 10 elements at 4 per page, page index 2 gives startIndex 8 and endIndex min(12, 10)
        // = 10, so the page shows the last two elements.
        int startIndex = currentPageIndex * currentSet.elementsPerPage;
        int endIndex = Mathf.Min(startIndex + currentSet.elementsPerPage, currentSet.elements.Count);

        // 実際のボタンのサイズを取得するため、First elementのサイズを取得する
        if (currentSet.elements.Count > 0)
        {
            RectTransform firstElementRect = currentSet.elements[0].GetComponent<RectTransform>();
            if (firstElementRect != null)
            {
                // Every cell takes the size of the set's first prefab, so elements of other sizes
                // are laid out at that size.
                gridLayoutGroup.cellSize = new Vector2(firstElementRect.rect.width, firstElementRect.rect.height);
            }
        }

        gridLayoutGroup.spacing = currentSet.spacing;
        List<string> completedAnimations = completedAnimationsData.GetCompletedAnimations();

        
        for (int i = startIndex; i < endIndex; i++)
        {
            var uiElement = Instantiate(currentSet.elements[i], gridLayout);
            // Removing "(Clone)" makes the instance name equal the prefab name. That name is the
            // key looked up in completedAnimations and sent to Fungus.
            uiElement.name = uiElement.name.Replace("(Clone)", "");
            Transform lockImage = uiElement.transform.Find("ロック");
            // ボタンを探して、クリック時に名前を送信する設定
            var button = uiElement.GetComponentInChildren<Button>();
            if (button != null)
            {
                // ボタンのテキストに名前を設定する処理
                var buttonText = button.GetComponentInChildren<TextMeshProUGUI>();
                if (buttonText != null)
                {
                    buttonText.text = uiElement.name;
                }

                // 完了済みのアニメーションかどうかをチェック
                if (completedAnimations.Contains(uiElement.name))
                {
                    // ロック画像を非表示にする
                    if (lockImage != null)
                        lockImage.gameObject.SetActive(false);
                    button.interactable = true; // ボタンをインタラクティブにする
                }
                else
                {
                    // ロック画像を表示する
                    if (lockImage != null)
                        lockImage.gameObject.SetActive(true);
                    button.interactable = false; // ボタンをインタラクティブにしない
                }


                // ローカル変数にコピーしてクロージャに渡す
                string elementName = uiElement.name;
                // Locked buttons are not interactable, so this handler fires only for completed
                // elements.
                button.onClick.AddListener(() =>
                {
                    // Flowchartへの送信は完了済みの場合にのみ実行される
                    if (flowchart != null)
                    {
                        flowchart.SendFungusMessage(elementName);
                    }
                    else
                    {
                        Debug.LogWarning("Flowchartが設定されていません。");
                    }
                    // Toggle the target object's active state
                    ToggleActiveState(); 
                    
                });
            }
            else
            {
                Debug.LogWarning("Buttonコンポーネントが見つかりませんでした。");
            }
        }

        // Uses the same page count as GoToNextPage, so 10 elements at 4 per page shows "3 / 3" on
        // the last page.
        pageText.text = $"{currentPageIndex + 1} / {Mathf.CeilToInt((float)currentSet.elements.Count / currentSet.elementsPerPage)}";
        bookText.text = currentSet.setName ?? "";
    }


    void ClearGrid()
    {
        foreach (Transform child in gridLayout)
        {
            // Destroy takes effect at the end of the frame, so the old cells still exist while the
            // new page is instantiated in this call.
            Destroy(child.gameObject);
        }
    }

    void GoToNextPage()
    {
        PageSet currentSet = pageSets[currentSetIndex];
        // The last index is the ceiling of count / perPage, minus one. For 10 elements at 4 per
        // page that is ceil(2.5) - 1 = 2.
        int maxPageIndex = Mathf.CeilToInt((float)currentSet.elements.Count / currentSet.elementsPerPage) - 1;
        if (currentPageIndex < maxPageIndex)
        {
            currentPageIndex++;
            UpdateGrid();
        }
    }

    void GoToPreviousPage()
    {
        if (currentPageIndex > 0)
        {
            currentPageIndex--;
            UpdateGrid();
        }
    }

    void HandlePageNavigation()
    {
        if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            GoToNextPage();
        }
        else if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            GoToPreviousPage();
        }
    }

    void HandleBookNavigation()
    {
        if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            GoToPreviousSet();
        }
        else if (Input.GetKeyDown(KeyCode.DownArrow))
        {
            GoToNextSet();
        }
    }

    void GoToNextSet()
    {
        if (currentSetIndex < pageSets.Count - 1)
        {
            currentSetIndex++;
            // Switching sets always starts at the first page of the new set.
            currentPageIndex = 0;
            UpdateGrid();
        }
    }

    void GoToPreviousSet()
    {
        if (currentSetIndex > 0)
        {
            currentSetIndex--;
            currentPageIndex = 0;
            UpdateGrid();
        }
    }

    public void ToggleControl(bool enable)
    {
        // Only the flag changes; the buttons stay clickable whatever its value.
        isControlEnabled = enable;
    }

    /// <summary>
    /// Flips the visibility of targetObject. While targetObject is hidden, Update skips arrow
    /// navigation.
    /// </summary>
    public void ToggleActiveState()
    {
        // Toggle the state
        isTargetObjectActive = !isTargetObjectActive;

        // Apply the toggled state to the GameObject
        targetObject.SetActive(isTargetObjectActive);
        
        if(animatorToggleController != null)
        {
        // Re-sends the current isN and isG values so that animators now playing a "loop" clip
        // receive them. ToggleAnimatorBool skips animators that are not playing one.
        animatorToggleController.ToggleAnimatorBool("isN",animatorToggleController.isN);
        animatorToggleController.ToggleAnimatorBool("isG",animatorToggleController.isG);
        }
    }
}
