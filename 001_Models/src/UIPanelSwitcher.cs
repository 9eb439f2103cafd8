/*
 * Switches between full-screen UI pages laid out side by side, one screen width apart. Each panel
 * button slides the current page out and the chosen one in with DOTween, while ShowUIObject and
 * ShowUIObjectInstantly jump to a page without animation. All these paths read and update
 * currentActiveIndex; a click on panelObject instead toggles the record canvas and plays a sound.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using DG.Tweening;

public class UIPanelSwitcher : MonoBehaviour
{
    [Header("UI Panels")]
    public List<Button> panelButtons;
    public List<GameObject> uiObjects;
    public GameObject panelObject;
    public float slideDuration = 0.5f;

    public CanvasToggleController recordToggleController;

    /// <summary>
    /// Index into uiObjects of the page being shown; a slide sets it to the target at its start,
    /// not at its end.
    /// </summary>
    private int currentActiveIndex = 0;

    private void Start()
    {
        for (int i = 0; i < panelButtons.Count; i++)
        {
            // A copy per iteration is needed because the lambda would otherwise capture the shared
            // loop variable i, and every button would pass panelButtons.Count.
            int index = i;
            panelButtons[i].onClick.AddListener(() => OnPanelButtonClicked(index));
        }

        if (panelObject != null)
        {
            AddPanelClickListener(panelObject);
        }

        PositionUIObjects();
        ShowUIObjectInstantly(0); // 最初のパネルを瞬間的に表示
    }

    private void AddPanelClickListener(GameObject panel)
    {
        if (panel != null)
        {
            // A fresh EventTrigger component is added on each call; Start calls this once.
            EventTrigger trigger = panel.AddComponent<EventTrigger>();
            EventTrigger.Entry entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerClick;
            entry.callback.AddListener((eventData) => { OnPanelClicked(); });
            trigger.triggers.Add(entry);
        }
        else
        {
            Debug.LogError("パネルオブジェクトがnullです。");
        }
    }

    private void OnPanelClicked()
    {
        if (recordToggleController != null)
        {
            recordToggleController.ToggleCanvas();
            AudioManager.Instance.PlaySFX("カード"); // サウンドを再生
        }
        else
        {
            Debug.LogError("CanvasToggleControllerが割り当てられていません。");
        }
    }

    private void OnPanelButtonClicked(int index)
    {
        // Clicking the page already shown does nothing, so no tween runs.
        if (currentActiveIndex == index) return;

        SlideUIObjects(currentActiveIndex, index);
    }

    private void PositionUIObjects()
    {
        for (int i = 0; i < uiObjects.Count; i++)
        {
            // On a 1920-pixel-wide screen the pages sit at x = 0, 1920, 3840 and so on.
            uiObjects[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(i * Screen.width, 0);
        }
    }

    private void SlideUIObjects(int fromIndex, int toIndex)
    {
        // Moving to a higher index slides the content left; moving to a lower one slides it right.
        int direction = (toIndex > fromIndex) ? 1 : -1;
        RectTransform outgoing = uiObjects[fromIndex].GetComponent<RectTransform>();
        // Going from page 0 to page 2 at width 1920, the incoming page starts at 1920, the
        // outgoing one ends at -1920 and the incoming one ends at 0.
        RectTransform incoming = uiObjects[toIndex].GetComponent<RectTransform>();

        // 初期位置を設定
        incoming.anchoredPosition = new Vector2(outgoing.anchoredPosition.x + direction * Screen.width, 0);

        // アウトゴーイングオブジェクトを右または左にスライド
        outgoing.DOAnchorPosX(outgoing.anchoredPosition.x - direction * Screen.width, slideDuration)
                .SetEase(Ease.OutCubic);

        // インカミングオブジェクトを元の位置にスライド（無条件に）
        incoming.DOAnchorPosX(0, slideDuration)
                .SetEase(Ease.OutCubic)
                .OnComplete(() => {
                    // The old panel is switched off only after the slide, so both are visible
                    // while it runs, unless it has been brought back meanwhile.
                    if (currentActiveIndex != fromIndex) uiObjects[fromIndex].SetActive(false);
                });

        // Activating the page now lets it be seen during the slide; the index moves at once, so a
        // click made mid-slide starts from the new page.
        uiObjects[toIndex].SetActive(true);
        currentActiveIndex = toIndex;
    }

    // 指定したUIオブジェクトを表示するメソッド
    public void ShowUIObject(int index)
    {
        if (index >= 0 && index < uiObjects.Count)
        {
            if (index == currentActiveIndex) return; // 現在表示中のパネルであれば処理を行わない
            ShowUIObjectInstantly(index);
        }
        else
        {
            Debug.LogError("指定されたインデックスがUIオブジェクトのリスト範囲外です。");
        }
    }

    // 瞬間的にUIオブジェクトを表示するメソッド
    public void ShowUIObjectInstantly(int index)
    {
        if (index >= 0 && index < uiObjects.Count)
        {
            for (int i = 0; i < uiObjects.Count; i++)
            {
                uiObjects[i].SetActive(false);
            }
            uiObjects[index].SetActive(true);
            // Puts the page back at the centre, whatever offset earlier slides left on it.
            uiObjects[index].GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            currentActiveIndex = index;
        }
        else
        {
            Debug.LogError("指定されたインデックスがUIオブジェクトのリスト範囲外です。");
        }
    }
}
