/*
 * Makes each Follow3DObjectUI marker clickable and drives camera focus from the clicked one. Start
 * rebuilds uiElements to mirror follow3DObjectUI.uiElements in order and wires both variants of
 * each marker. A click on an unlocked marker sets activeElement, notifies WorldMapUIManager and
 * swaps variants. It then focuses the camera where a ray from the marker's centre meets
 * raycastPlane, and a coroutine keeps updating that focus. OnEventFocusEnd undoes the swap and
 * clears the selection.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class UIElementClickDetector : MonoBehaviour
{
    [System.Serializable]
    public class ClickableUIElement
    {
        public RectTransform uiElement;
        public RectTransform smallScaleUIElement;
        public UnityEvent onClick;
    }

    public List<ClickableUIElement> uiElements = new List<ClickableUIElement>();
    public Follow3DObjectUI follow3DObjectUI;
    public Camera mainCamera;
    public GameObject raycastPlane;  // レイキャストを発射する平面
    public WorldMapCameraController worldMapCameraController;
    public WorldMapUIManager uiManager; // WorldMapUIManager のインスタンス

    /// <summary>
    /// Read every frame by Follow3DObjectUI to pick the enlarged marker; null means nothing is
    /// selected.
    /// </summary>
    public ClickableUIElement activeElement;

    void Start()
    {
        uiManager = FindObjectOfType<WorldMapUIManager>();
        if (uiManager == null)
        {
            Debug.LogError("WorldMapUIManager が見つかりません。");
        }
        UpdateUIElementsFromFollow3DObject();

    }

    void UpdateUIElementsFromFollow3DObject()
    {
        uiElements.Clear();
        foreach (var uiElementInfo in follow3DObjectUI.uiElements)
        {
            AddClickableUIElement(uiElementInfo.uiElement, uiElementInfo.smallScaleUIElement);
        }

        // 各UIエレメントにクリックリスナーを追加
        foreach (var clickableElement in uiElements)
        {
            if (clickableElement.uiElement != null)
            {
                AddClickListener(clickableElement.uiElement, clickableElement);
            }
            if (clickableElement.smallScaleUIElement != null)
            {
                AddClickListener(clickableElement.smallScaleUIElement, clickableElement);
            }
        }
    }

    /// <summary>
    /// Entries are created without onClick, so the null check in OnUIElementClick skips it unless
    /// one is assigned later.
    /// </summary>
    private void AddClickableUIElement(RectTransform uiElement, RectTransform smallScaleUIElement)
    {
        var clickableUIElement = new ClickableUIElement
        {
            uiElement = uiElement,
            smallScaleUIElement = smallScaleUIElement
        };
        uiElements.Add(clickableUIElement);
    }

    /// <summary>
    /// Both variants share one ClickableUIElement, so clicking either selects the same entry. A
    /// Button is used if present; otherwise a UIElementClickHandler is added.
    /// </summary>
    void AddClickListener(RectTransform targetElement, ClickableUIElement clickableElement)
    {
        Button button = targetElement.GetComponent<Button>();
        if (button != null)
        {
            button.onClick.AddListener(() => OnUIElementClick(clickableElement, targetElement));
        }
        else
        {
            // タッチ操作に対応するためにタッチおよびマウスクリックを検出するためのハンドラーを追加
            var clickHandler = targetElement.gameObject.AddComponent<UIElementClickHandler>();
            clickHandler.onClick = () => OnUIElementClick(clickableElement, targetElement);
        }
    }

    /// <summary>
    /// Implementing the drag interfaces makes this object take drags that start on it. The click
    /// after a drag is then dropped by the dragging check in OnPointerClick, which also accepts
    /// only the left button.
    /// </summary>
    public class UIElementClickHandler : MonoBehaviour, IPointerClickHandler, IEventSystemHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public UnityAction onClick;

        public void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && !eventData.dragging)
            {
                onClick?.Invoke();
            }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            eventData.Use(); // ドラッグ中はクリックイベントを無効にする
        }

        public void OnDrag(PointerEventData eventData)
        {
            eventData.Use(); // ドラッグ中はクリックイベントを無効にする
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            eventData.Use(); // ドラッグ終了時もクリックイベントを無効にする
        }
    }

    /// <summary>
    /// A locked marker only plays the sound; a marker with no matching entry counts as unlocked.
    /// activeElement must be set before FollowCenter starts, because that loop runs only while it
    /// is non-null.
    /// </summary>
    void OnUIElementClick(ClickableUIElement selectedElement, RectTransform clickedElement)
    {
        AudioManager.Instance.PlaySFX("カード");
       
        Follow3DObjectUI.UIElement uiElementInfo = System.Array.Find(follow3DObjectUI.uiElements, e => e.uiElement == selectedElement.uiElement);
        if (uiElementInfo != null && !uiElementInfo.isUnlocked)
        {
            Debug.Log("UI Element is locked and cannot be clicked.");
            return;
        }

        activeElement = selectedElement;

        // UIManagerに通知して状態更新
        uiManager.OnUIElementClicked(selectedElement, this);


        // activeElement が正しく設定されているか確認
        if (activeElement == null)
        {
            Debug.LogError("activeElement is null after clicking.");
        }
        else
        {
            Debug.Log($"activeElement is set to: {activeElement.uiElement.name}");
        }

       

        // OnClickに設定されているメソッドが存在していれば実行します
        if (selectedElement.onClick != null)
        {
            selectedElement.onClick.Invoke();
        }

        // 動的にUIの中心を計算
        Vector3 dynamicCenter = GetUIElementDynamicCenter(activeElement.uiElement);

        // The centre is measured before the variants are swapped.
        StartCoroutine(FollowCenter());

        // 他のUIエレメントを非表示/表示に設定
        foreach (var clickableElement in uiElements)
        {
            // Reference comparison: all other entries show their small variant, while the selected
            // entry shows its large one on top.
            if (clickableElement != activeElement)
            {
                clickableElement.uiElement.gameObject.SetActive(false);
                if (clickableElement.smallScaleUIElement != null)
                {
                    clickableElement.smallScaleUIElement.gameObject.SetActive(true);
                }
            }
            else
            {
                clickableElement.uiElement.gameObject.SetActive(true);
                if (clickableElement.smallScaleUIElement != null)
                {
                    clickableElement.smallScaleUIElement.gameObject.SetActive(false);
                }
                clickableElement.uiElement.SetAsLastSibling(); // 最前面に移動
            }
        }

        // レイキャストを発射して交点を求める
        Ray ray = mainCamera.ScreenPointToRay(dynamicCenter);
        RaycastHit hit;

        // The camera is refocused only when the first collider hit is raycastPlane itself.
        if (Physics.Raycast(ray, out hit))
        {
            // レイキャストの衝突が平面か確認
            if (hit.collider.gameObject == raycastPlane)
            {
                // 交点にカメラの焦点を移動
                worldMapCameraController.FocusOnEventTarget(hit.point);
            }
        }
    }

    /// <summary>
    /// A RectTransform's position sits at its pivot, so the offset moves it to the rect centre;
    /// callers treat the result as a screen point. Example: size 200x100, pivot (0,0) and
    /// lossyScale 1 give offset (100, 50).
    /// </summary>
    private Vector3 GetUIElementDynamicCenter(RectTransform uiElement)
    {
        // UIエレメントのサイズと位置を取得
        Vector2 size = uiElement.rect.size;
        Vector3 offset = new Vector3(
            size.x * (0.5f - uiElement.pivot.x),
            size.y * (0.5f - uiElement.pivot.y),
            0
        );

        // UIエレメントの中心位置を計算
        return uiElement.position + Vector3.Scale(offset, uiElement.lossyScale);
    }

    /// <summary>
    /// Frames where the hit is not the plane, or event focus is inactive, are skipped.
    /// </summary>
    IEnumerator FollowCenter()
    {
        while (activeElement != null)
        {
            Vector3 dynamicCenter = GetUIElementDynamicCenter(activeElement.uiElement);
            Ray ray = mainCamera.ScreenPointToRay(dynamicCenter);
            if (Physics.Raycast(ray, out RaycastHit hit))
            {
                if (hit.collider.gameObject == raycastPlane && worldMapCameraController.IsEventFocusActive())
                {
                    worldMapCameraController.UpdateEventFocusTarget(hit.point);
                }
            }
            yield return null; // 次のフレームまで待つ
        }
    }

    // イベントフォーカスが終了した時にUIエレメントをリセットするメソッド
    public void OnEventFocusEnd()
    {
        // Also re-shows locked markers' large variants; StopAllCoroutines ends FollowCenter along
        // with any other coroutine here.
        foreach (var clickableElement in uiElements)
        {
            clickableElement.uiElement.gameObject.SetActive(true);

            if (clickableElement.smallScaleUIElement != null)
            {
                clickableElement.smallScaleUIElement.gameObject.SetActive(false);
            }
        }
        StopAllCoroutines();
        activeElement = null;
    }
}
