/*
 * Runs paged tutorials in which each named list holds panels shown one at a time, with next,
 * previous and close buttons and a page counter. SetTutorialPageList picks a list, starts at its
 * first page and broadcasts TutorialStart to Fungus. Closing broadcasts TutorialEnd and hides the
 * view. Start wires up the buttons and hides the view, and only OnCutInEnd activates the object
 * again. SetTutorialPageList alone does not activate it.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// チュートリアルビュー
/// </summary>
public class TutorialView : MonoBehaviour
{
   [System.Serializable]
    public class TutorialPageList
    {
        public string listName;
        public List<GameObject> pagePanels;
    }  
    
    [SerializeField]
    private List<TutorialPageList> tutorialPageLists = new List<TutorialPageList>();
    [SerializeField]
    Button nextButton;

    [SerializeField]
    Button previousButton;

    [SerializeField]
    Button closeButton;

    [SerializeField]
    TextMeshProUGUI pageNumberText;

    [SerializeField]
    CutInView cutInView;

    private int currentPageIndex = 0; // 現在のパネルのインデックス
    private int currentListIndex = 0; // 現在のリストのインデックス

    /// <summary>
    /// Reports the object's own active flag, which stays true even while a parent is inactive.
    /// </summary>
    public bool IsTutorialActive() => gameObject.activeSelf;
    
    void Start()
    {
        nextButton.onClick.AddListener(GoToNextPage);
        previousButton.onClick.AddListener(GoToPreviousPage);
        closeButton.onClick.AddListener(CloseTutorial);
        
        closeButton.gameObject.SetActive(false);
        gameObject.SetActive(false);
    }

    private void OnCutInEnd()
    {
        // Always opens list 0 after showing the view.
        gameObject.SetActive(true);
        SetTutorialPageList(0);
    }

    public void SetTutorialPageList(int listIndex)
    {
        // An out-of-range index only logs an error, and the current list and page stay as they
        // were.
        if (listIndex >= 0 && listIndex < tutorialPageLists.Count)
        {
            // This hides the other lists. The chosen list's own panels are hidden by
            // DisplayCurrentPage.
            HideAllPagePanelsExcept(listIndex);
            currentListIndex = listIndex;
            currentPageIndex = 0; 
            DisplayCurrentPage();
            Fungus.Flowchart.BroadcastFungusMessage("TutorialStart");
        }
        else
        {
            Debug.LogError("Invalid tutorial page list index.");
        }
    }

    private void HideAllPagePanelsExcept(int activeListIndex)
    {
        for (int i = 0; i < tutorialPageLists.Count; i++)
        {
            if (i != activeListIndex)
            {
                foreach (var panel in tutorialPageLists[i].pagePanels)
                {
                    panel.SetActive(false);
                }
            }
        }
    }

    private void DisplayCurrentPage()
    {
        // リスト内のすべてのパネルを非表示にする
        foreach (var panel in tutorialPageLists[currentListIndex].pagePanels)
        {
            panel.SetActive(false);
        }

        // 現在のパネルのみを表示
        tutorialPageLists[currentListIndex].pagePanels[currentPageIndex].SetActive(true);

        // 現在のページ番号を更新
        int totalPages = tutorialPageLists[currentListIndex].pagePanels.Count;
        // Shown one-based, so index 2 of 5 panels reads 3 / 5.
        pageNumberText.text = $"{currentPageIndex + 1} / {totalPages}";
        
        previousButton.gameObject.SetActive(currentPageIndex > 0); // 最初のページの場合、戻るボタンを非表示
        nextButton.gameObject.SetActive(currentPageIndex < totalPages - 1); // 最後のページの場合、次へボタンを非表示
        // Close appears only on the last page, where next is hidden. A one-page list shows close
        // alone.
        closeButton.gameObject.SetActive(currentPageIndex == totalPages - 1);
    }

    private void GoToNextPage()
    {
        // These guards keep the index inside the list even if a hidden button is triggered.
        if (currentPageIndex < tutorialPageLists[currentListIndex].pagePanels.Count - 1)
        {
            currentPageIndex++;
            DisplayCurrentPage();
        }
    }

    private void GoToPreviousPage()
    {
        if (currentPageIndex > 0)
        {
            currentPageIndex--;
            DisplayCurrentPage();
        }
    }
    private void CloseTutorial()
    {
        Fungus.Flowchart.BroadcastFungusMessage("TutorialEnd");
        // Hiding keeps the list and page indices as they were. The next SetTutorialPageList resets
        // the page to 0.
        gameObject.SetActive(false);
    }

}
