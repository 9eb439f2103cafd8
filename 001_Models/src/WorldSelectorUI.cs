/*
 * Shows a label canvas and an area panel over each world-map target only while the map camera
 * reports a distant focus. While shown, each canvas is moved to its target's screen position every
 * frame. Start adds an EventTrigger to every canvas, so pointer enter starts blinking on the
 * element's polygon mesh and pointer exit stops it. Each frame the element's buttons and lock icon
 * are also matched to isUnlocked, so changing that flag at runtime takes effect on a later Update.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class WorldSelectorUI : MonoBehaviour
{
    [System.Serializable]
    public class SelectorUIElement
    {
        public Transform targetTransform; // 追従するGameObjectのTransform
        public RectTransform canvasObject; // カーソルに沿って動くCanvas
        public GameObject areaPanel; // フェードインさせたいパネル
        public PolygonMeshGenerator polygonMeshGenerator; // ポリゴンメッシュの強調表示を行うスクリプト
        public RectTransform lockObject;

        /// <summary>
        /// Controls button interactability, the lock icon, and whether hovering starts blinking.
        /// </summary>
        public bool isUnlocked;
    }

    public Camera uiCamera; // UI要素を正確に配置するためのカメラ
    public SelectorUIElement[] selectorUIElements; // 管理するオブジェクトのリスト
    /// <summary>
    /// Both values are passed unchanged to StartBlinking when an unlocked element is hovered.
    /// </summary>
    public float blinkAlpha = 0.5f;
    public float blinkInterval = 1f;
    public WorldMapCameraController mapCameraController; // カメラ制御スクリプト

    private void Start()
    {
        // カメラ制御スクリプトが設定されているか確認
        if (mapCameraController == null)
        {
            Debug.LogError("Map Camera Controller is not assigned.");
            return;
        }

        // UIカメラが設定されているか確認
        if (uiCamera == null)
        {
            Debug.LogError("UI Camera is not assigned.");
            return;
        }

        // 各UIElementにPointer Enter/Exitのイベントをセットアップ
        foreach (var element in selectorUIElements)
        {
            EventTrigger trigger = element.canvasObject.gameObject.AddComponent<EventTrigger>();

            EventTrigger.Entry pointerEnter = new EventTrigger.Entry { eventID = EventTriggerType.PointerEnter };
            // Each lambda captures the loop's own element, so each trigger calls back with the
            // element it belongs to.
            pointerEnter.callback.AddListener((eventData) => { OnPointerEnter(element); });
            trigger.triggers.Add(pointerEnter);

            EventTrigger.Entry pointerExit = new EventTrigger.Entry { eventID = EventTriggerType.PointerExit };
            pointerExit.callback.AddListener((eventData) => { OnPointerExit(element); });
            trigger.triggers.Add(pointerExit);
        }
    }

    private void Update()
    {
        // 管理しているオブジェクトの更新処理
        foreach (var element in selectorUIElements)
        {
            UpdateElementLockState(element);
            if (mapCameraController.IsDistantFocused())
            {
                ShowUI(element);

                // ターゲットのスクリーン座標を取得
                Vector3 screenPosition = uiCamera.WorldToScreenPoint(element.targetTransform.position);
                // Canvas位置を更新
                element.canvasObject.position = screenPosition;
            }
            else if (element == null)
            {
                Debug.LogError("UIElement is null in selectorUIElements array");
                continue;
            }
            else
            {
                HideUI(element);
            }
        }
    }

    private void OnPointerEnter(SelectorUIElement element)
    {
        // マウスがCanvas上に乗ったときの処理
        if (element.isUnlocked && element.areaPanel != null)
        {
            // Blinking starts only for unlocked elements that have an area panel. Exit stops it
            // for any element with a panel, locked or not.
            element.polygonMeshGenerator.StartBlinking(blinkAlpha, blinkInterval);
        }
    }

    private void OnPointerExit(SelectorUIElement element)
    {
        // マウスがCanvasから離れたときの処理
        if (element.areaPanel != null)
        {
            element.polygonMeshGenerator.StopBlinking();
        }
    }

    private void UpdateElementLockState(SelectorUIElement element)
    {
        // 各Canvas内に存在するすべてのボタンの有効/無効をロック状態に合わせる
        Button[] buttons = element.canvasObject.GetComponentsInChildren<Button>();
        foreach (var button in buttons)
        {
            button.interactable = element.isUnlocked;
        }

        // ロックオブジェクトの表示制御
        if (element.lockObject != null)
        {
            element.lockObject.gameObject.SetActive(!element.isUnlocked);
        }
    }

    private void HideUI(SelectorUIElement element)
    {
        // Checking activeSelf first avoids calling SetActive every frame when nothing has changed;
        // ShowUI does the same.
        if (element.canvasObject.gameObject.activeSelf)
        {
            element.canvasObject.gameObject.SetActive(false);
        }
        if (element.areaPanel != null && element.areaPanel.activeSelf)
        {
            element.areaPanel.SetActive(false);
        }
    }

    private void ShowUI(SelectorUIElement element)
    {
        if (!element.canvasObject.gameObject.activeSelf)
        {
            element.canvasObject.gameObject.SetActive(true);
        }
        if (element.areaPanel != null && !element.areaPanel.activeSelf)
        {
            element.areaPanel.SetActive(true);
        }
    }
}
