/*
 * Drives a Cinemachine orthographic camera over a map plane: scroll-wheel zoom, mouse-drag
 * panning, following the player while it moves, a toggled focus on a target, and a takeover during
 * events. Input handlers and the follow step only move targetPosition, and SmoothMove eases the
 * camera toward it each frame. Event focus and the return in LateUpdate move the camera directly.
 * originalPosition and originalZoom hold the pose to come back to, and returnToOriginalPosition
 * asks LateUpdate to ease back to it. A UI panel mirrors the view's size and place on the chosen
 * plane, and a drag panel slides out during events.
 */
using System.Collections;
using UnityEngine;
using Cinemachine;
using DG.Tweening;
using UnityEngine.UI;
using HexEditor;

public class CameraController : MonoBehaviour
{
    public CinemachineVirtualCamera virtualCamera;
    public float zoomSpeed = 2f; // ズーム速度
    public float minZoom = 5f; // 最小ズーム
    public float maxZoom = 15f; // 最大ズーム
    public float eventZoom = 10f; // イベント成功時のズーム
    public float dragSpeed = 0.1f; // ドラッグ速度
    public float smoothingSpeed = 5f; // カメラの滑らかな移動の速度

    public Vector2 focusOffset = Vector2.zero; // フォーカス時のカメラのオフセット (0, 0)が画面中央、(-1, -1)が画面の左下

    public Transform focusTarget; // フォーカスするTransform
    public UnityEngine.UI.Button focusButton; // フォーカスボタン
    public UnityEngine.UI.Image focusIndicator; // フォーカスインジケータ

    /// <summary>
    /// Chosen in SetTargetPlane; its Renderer bounds limit panning and feed the position panel, and
    /// its height is the plane that focus points are projected onto.
    /// </summary>
    private Transform targetPlane; // 目標平面
    public SelectedMapData selectedMapData;
    public System.Collections.Generic.List<Transform> targetPlanes;

    /// <summary>
    /// Screen position from the previous drag frame; each drag step measures the mouse delta from
    /// here and then moves this point to the current mouse position.
    /// </summary>
    private Vector3 dragOrigin;
    /// <summary>
    /// The point SmoothMove eases toward; pan, follow and focus steps write here instead of moving
    /// the camera.
    /// </summary>
    private Vector3 targetPosition; // カメラの目標位置
    private Vector3 originalPosition; // 元の位置
    private float originalZoom; // 元のズーム
    private bool isFocused; // フォーカス状態の管理変数

    private Camera mainCamera;
    private bool isDragging = false; // ドラッグ中かどうかのフラグ
    private bool isDraggingFromPanel = false; // パネルからのドラッグフラグ
    private bool wasMoving = false; // 前のフレームでプレイヤーが移動中だったかどうか

    public Vector2 eventFocusOffset = Vector2.zero; // イベント成功時のフォーカスオフセット
    public bool allowDragToCancelFocus = true; // フォーカス中のドラッグでフォーカスを解除するか
    public float moveFocusSmoothingSpeed = 3f; // プレイヤー移動時のフォーカススムージング速度

    public bool enableMoveFollow = true; // プレイヤーの移動に合わせて追従するかどうか
    private bool returnToOriginalPosition = false; // 元の位置に戻る操作中かどうか
    public TileMover tileMover; // プレイヤーの移動を管理するスクリプト

    // TweenやAlpha関連のフィールド
    public RectTransform dragPanel; // 表示・非表示するUIパネル
    public RectTransform cameraPositionPanel; // 運転席パネルの画像
    public float normalAlpha = 0.5f;
    public float hoverAlpha = 1f;
    private bool eventActive = false; // イベント開始中かどうか

    // フェードと移動のためのポジション計算
    private Vector2 offScreenPosition;
    private Vector2 onScreenPosition;

    public PlayerController playerController; // PlayerControllerの参照
    /// <summary>
    /// Each missing reference logs an error and returns at once, so none of the later setup,
    /// listener or focus runs.
    /// </summary>
    private void Start()
    {
        // 初期設定
        if (virtualCamera == null)
        {
            Debug.LogError("Cinemachine Virtual Camera is not assigned.");
            return;
        }

        if (focusTarget == null)
        {
            Debug.LogError("Focus target is not assigned.");
            return;
        }

        if (focusButton == null)
        {
            Debug.LogError("Focus button is not assigned.");
            return;
        }

        if (focusIndicator == null)
        {
            Debug.LogError("Focus indicator is not assigned.");
            return;
        }


        if (tileMover == null)
        {
            Debug.LogError("TileMover is not assigned.");
            return;
        }

        if (playerController == null)
        {
            Debug.LogError("PlayerController is not assigned.");
            return;
        }

        if (dragPanel == null)
        {
            Debug.LogError("Drag panel is not assigned.");
            return;
        }

        if (cameraPositionPanel == null)
        {
            Debug.LogError("Camera position panel is not assigned.");
            return;
        }



        mainCamera = Camera.main;

        // 初期設定
        targetPosition = virtualCamera.transform.position;
        originalPosition = targetPosition;
        originalZoom = virtualCamera.m_Lens.OrthographicSize;

        // ズームを(最小ズーム + 最大ズーム) / 2に設定
        virtualCamera.m_Lens.OrthographicSize = (minZoom + maxZoom) / 2;

        // フォーカスボタンにリスナーを追加
        focusButton.onClick.AddListener(ToggleFocus);

        // インジケータを初期状態では非表示にする
        focusIndicator.gameObject.SetActive(false);

        // パネルのスライド位置を計算
        CalculateSlidePositions();

        // 目標平面を設定
        SetTargetPlane();

        // カメラのフォーカス位置を初期設定（１フレーム待機）
        StartCoroutine(DelayedStartFocus());
    }

    /// <summary>
    /// Picks the first plane in targetPlanes whose GameObject name equals selectedMapDataName; if
    /// none matches, targetPlane stays null and UpdateCameraPositionPanel returns early every
    /// frame.
    /// </summary>
    private void SetTargetPlane()
    {
        // selectedMapDataのmapDataNameに基づいてターゲット平面を設定
        foreach (var plane in targetPlanes)
        {
            if (plane.name == selectedMapData.selectedMapDataName)
            {
                targetPlane = plane;
                Debug.Log("Target plane set to: " + targetPlane.name);
                return;
            }
        }
        Debug.LogError("No matching targetPlane found for: " + selectedMapData.selectedMapDataName);
    }

    private IEnumerator DelayedStartFocus()
    {
        yield return null; // 1フレーム待機
        StartFocus();
    }


    /// <summary>
    /// Places the camera straight on the focus point with no easing, and makes that spot and the
    /// middle zoom (10 with the defaults of 5 and 15) the pose to return to.
    /// </summary>
    private void StartFocus()
    {
        Vector3 focusPosition = CalculateFocusPosition(focusTarget.position, focusOffset);
        virtualCamera.transform.position = focusPosition;
        targetPosition = focusPosition;
        originalPosition = focusPosition;

        float initialZoom = (minZoom + maxZoom) / 2;
        virtualCamera.m_Lens.OrthographicSize = initialZoom;
        originalZoom = initialZoom;
    }

    private void Update()
    {
        // Edges of playerController.isEventActive drive event mode: on entry the pose is saved and
        // the drag panel slides out; during the event only HandleEventFocus runs; on exit the
        // return to the saved pose starts and the panel slides back in.
        if (playerController.isEventActive)
        {
            if (!eventActive)
            {
                SaveOriginalZoomAndPosition();
                eventActive = true;
                MoveDragPanelOffScreen(true); // スライドアウト
            }
            HandleEventFocus();
        }
        else
        {
            if (eventActive)
            {
                RestoreOriginalZoomAndPosition();
                eventActive = false;
                MoveDragPanelOnScreen(true); // スライドイン
            }
            // The handlers and the follow step set targetPosition before SmoothMove uses it, and
            // the panel update then reads the camera's new position.
            HandleZoom();
            HandleDrag();
            HandleRightClickDrag();

            if (enableMoveFollow)
            {
                HandlePlayerMoveFocus(); // プレイヤーの移動時のフォーカス
            }

            SmoothMove();
            UpdateCameraPositionPanel(); // カメラ位置パネルの更新
        }
    }

    /// <summary>
    /// Must run before any slide. The on-screen spot is the panel's anchored position at Start, and
    /// the off-screen spot shifts it left by its full width; for example, a 200-wide panel at (30,
    /// -50) goes to (-200, -50).
    /// </summary>
    private void CalculateSlidePositions()
    {
        offScreenPosition = new Vector2(-dragPanel.rect.width, dragPanel.anchoredPosition.y);
        onScreenPosition = dragPanel.anchoredPosition;
    }

    private void MoveDragPanelOffScreen(bool animate)
    {
        // DOTween moves the anchored position over 0.5 seconds with an OutSine ease; passing false
        // for animate places the panel at once.
        if (animate)
        {
            dragPanel.DOAnchorPos(offScreenPosition, 0.5f).SetEase(Ease.OutSine);
        }
        else
        {
            dragPanel.anchoredPosition = offScreenPosition;
        }
    }

    private void MoveDragPanelOnScreen(bool animate)
    {
        if (animate)
        {
            dragPanel.DOAnchorPos(onScreenPosition, 0.5f).SetEase(Ease.OutSine);
        }
        else
        {
            dragPanel.anchoredPosition = onScreenPosition;
        }
    }

    private void UpdateCameraPositionPanel()
    {
        if (cameraPositionPanel == null || targetPlane == null) return;

        // 目標平面のRendererコンポーネントを取得
        Renderer planeRenderer = targetPlane.GetComponent<Renderer>();
        if (planeRenderer == null) return;

        // 目標平面のバウンドを取得
        Bounds planeBounds = planeRenderer.bounds;

        // カメラの位置を取得
        Vector3 cameraPosition = virtualCamera.transform.position;

        // カメラの視野に基づいてカメラの位置パネルのサイズを調整
        RectTransform panelRect = cameraPositionPanel.GetComponent<RectTransform>();
        float cameraSize = virtualCamera.m_Lens.OrthographicSize;
        float aspectRatio = mainCamera.aspect;

        // Width and height are the orthographic view in world units: a size of 10 with aspect 1.6
        // gives 32 by 20.
        float panelWidth = cameraSize * 2 * aspectRatio;
        float panelHeight = cameraSize * 2;

        // パネルのサイズを調整
        panelRect.sizeDelta = new Vector2(panelWidth, panelHeight);

        // カメラの位置を0～1の範囲に正規化して、パネル上での対応する位置を設定
        float xPos = (cameraPosition.x - planeBounds.min.x) / planeBounds.size.x;
        float zPos = (cameraPosition.z - planeBounds.min.z) / planeBounds.size.z;

        // Both anchors are set to one point on the parent. A camera at x 0 over a plane from -20
        // to 20 gives 0.5, the middle; the values go outside 0 to 1 when the camera is past the
        // plane's edges.
        panelRect.anchorMin = new Vector2(xPos, zPos);
        panelRect.anchorMax = new Vector2(xPos, zPos);
        // The panel's own offset from that anchor is then held between zero and the drag panel's
        // width and height.
        panelRect.anchoredPosition = new Vector2(Mathf.Clamp(panelRect.anchoredPosition.x, 0, dragPanel.rect.width), Mathf.Clamp(panelRect.anchoredPosition.y, 0, dragPanel.rect.height));
    }


    private void HandleZoom()
    {

        // While playerController.eventWaitFlag is set, zoom, both drag handlers and the focus
        // toggle all ignore input.
        if (playerController.eventWaitFlag)
        {
            return; // 無効な場合は何もしない
        }

        float scroll = Input.GetAxis("Mouse ScrollWheel");
        if (scroll != 0f)
        {
            // Scrolling forward gives a positive axis value and a smaller orthographic size, so
            // the view zooms in: a scroll of 0.1 with zoomSpeed 2 takes size 10 to 9.8, and the
            // result is held between minZoom and maxZoom.
            float newZoom = virtualCamera.m_Lens.OrthographicSize - scroll * zoomSpeed;
            virtualCamera.m_Lens.OrthographicSize = Mathf.Clamp(newZoom, minZoom, maxZoom);
        }
    }

    private void HandleDrag()
    {

        if (playerController.eventWaitFlag)
        {
            return; // 無効な場合は何もしない
        }

        // Acts only while a drag started through OnBeginDrag is active; otherwise it returns
        // without moving.
        if (isDraggingFromPanel)
        {
            Vector3 difference = Input.mousePosition - dragOrigin;
            dragOrigin = Input.mousePosition;

            if (difference != Vector3.zero)
            {
                isDragging = true;

                // フォーカス中のドラッグでフォーカスを解除する場合
                if (isFocused && allowDragToCancelFocus)
                {
                    isFocused = false;
                    focusIndicator.gameObject.SetActive(false);
                }

                Vector3 right = virtualCamera.transform.right;
                // Cross(right, up) is the camera's forward flattened onto the ground, so vertical
                // mouse motion pans along the ground; for right (1,0,0) it gives (0,0,1).
                Vector3 upward = Vector3.Cross(right, Vector3.up);
                // Both deltas are negated so the map follows the cursor: dragging 10 pixels right
                // with dragSpeed 0.1 moves the target 1 unit toward the camera's left.
                Vector3 movement = (-right * difference.x + -upward * difference.y) * dragSpeed;

                targetPosition += movement;
                targetPosition = ClampCameraPosition(targetPosition);
            }
        }
    }

    private void HandleRightClickDrag()
    {

        if (playerController.eventWaitFlag)
        {
            return; // 無効な場合は何もしない
        }


        // Either mouse button starts a drag and resets dragOrigin, so the first moving frame
        // measures from the press point rather than from an old position.
        if (Input.GetMouseButtonDown(1) || Input.GetMouseButtonDown(0))
        {
            dragOrigin = Input.mousePosition;
            isDragging = true;
        }

        if (Input.GetMouseButtonUp(1) || Input.GetMouseButtonUp(0))
        {
            isDragging = false;
        }

        if (isDragging && (Input.GetMouseButton(1) || Input.GetMouseButton(0)))
        {
            Vector3 difference = Input.mousePosition - dragOrigin;
            dragOrigin = Input.mousePosition;

            if (difference != Vector3.zero)
            {
                Vector3 right = virtualCamera.transform.right;
                Vector3 upward = Vector3.Cross(right, Vector3.up);
                Vector3 movement = (-right * difference.x + -upward * difference.y) * dragSpeed;

                targetPosition += movement;
                targetPosition = ClampCameraPosition(targetPosition);

                // フォーカス中のドラッグでフォーカスを解除する場合
                if (isFocused && allowDragToCancelFocus)
                {
                    isFocused = false;
                    focusIndicator.gameObject.SetActive(false);
                }
            }
        }
    }

    private void OnBeginDrag()
    {
        dragOrigin = Input.mousePosition;
        isDraggingFromPanel = true;
        SetPanelAlpha(hoverAlpha);
    }

    private void OnDrag()
    {
        HandleDrag();
    }

    /// <summary>
    /// If focus is still on when a panel drag ends, the current camera position becomes the pose
    /// that turning focus off returns to.
    /// </summary>
    private void OnEndDrag()
    {
        isDraggingFromPanel = false;
        isDragging = false;
        SetPanelAlpha(normalAlpha);

        if (isFocused)
        {
            originalPosition = virtualCamera.transform.position;
        }
    }

    /// <summary>
    /// While the TileMover reports Moving, targetPosition moves part of the way toward the focus
    /// point each frame, a share of deltaTime times moveFocusSmoothingSpeed (about 0.05 at 3 and 60
    /// fps). When moving stops, the camera position at that moment becomes originalPosition.
    /// </summary>
    private void HandlePlayerMoveFocus()
    {
        if (tileMover.playerState == PlayerState.Moving)
        {
            Vector3 focusPosition = CalculateFocusPosition(focusTarget.position, focusOffset);
            targetPosition = Vector3.Lerp(targetPosition, focusPosition, Time.deltaTime * moveFocusSmoothingSpeed);
            wasMoving = true;
        }
        else
        {
            if (wasMoving)
            {
                originalPosition = virtualCamera.transform.position;
                wasMoving = false;
            }
        }
    }

    private void SmoothMove()
    {
        // Each frame closes a deltaTime times smoothingSpeed share of the gap (0.016 × 5 = 0.08),
        // so the camera slows as it nears the target.
        virtualCamera.transform.position = Vector3.Lerp(virtualCamera.transform.position, targetPosition, Time.deltaTime * smoothingSpeed);
    }

    /// <summary>
    /// Keeps the view's edges inside the plane's bounds by shrinking the allowed range by half the
    /// view size. For a plane from -20 to 20 on x, size 5 and aspect 1.6 give a view 16 wide, which
    /// limits x to -12..12. Only x and z are held; y passes through unchanged.
    /// </summary>
    Vector3 ClampCameraPosition(Vector3 targetPosition)
    {
        Renderer planeRenderer = targetPlane.GetComponent<Renderer>();
        if (planeRenderer == null) return targetPosition;

        Bounds planeBounds = planeRenderer.bounds;

        float cameraHeight = 2f * virtualCamera.m_Lens.OrthographicSize;
        float cameraWidth = cameraHeight * mainCamera.aspect;

        float minX = planeBounds.min.x + (cameraWidth / 2);
        float maxX = planeBounds.max.x - (cameraWidth / 2);
        float minZ = planeBounds.min.z + (cameraHeight / 2);
        float maxZ = planeBounds.max.z - (cameraHeight / 2);

        targetPosition.x = Mathf.Clamp(targetPosition.x, minX, maxX);
        targetPosition.z = Mathf.Clamp(targetPosition.z, minZ, maxZ);

        return targetPosition;
    }

    /// <summary>
    /// Turning focus on saves the current pose and aims targetPosition at the focus point, leaving
    /// zoom as it is; turning it off asks LateUpdate to ease back to the saved pose.
    /// </summary>
    private void ToggleFocus()
    {

        if (playerController.eventWaitFlag)
        {
            return; // 無効な場合は何もしない
        }


        if (isFocused)
        {
            returnToOriginalPosition = true;
        }
        else
        {
            originalPosition = virtualCamera.transform.position;
            originalZoom = virtualCamera.m_Lens.OrthographicSize;
            targetPosition = CalculateFocusPosition(focusTarget.position, focusOffset);
        }
        isFocused = !isFocused;
        focusIndicator.gameObject.SetActive(isFocused);
    }

    /// <summary>
    /// Casts a ray along the camera's forward vector from the target to the plane's height, then
    /// shifts it by the viewport offset turned into a world-space distance. A camera looking level
    /// (forward.y of 0) makes t infinite.
    /// </summary>
    private Vector3 CalculateFocusPosition(Vector3 focusPosition, Vector2 offset)
    {
        float targetY = targetPlane.position.y;  // 平面の高さ
        Vector3 cameraDirection = virtualCamera.transform.forward;  // カメラの方向ベクトル
        float t = (targetY - focusPosition.y) / cameraDirection.y;  // 平面への交点を計算するためのパラメータ
        Vector3 intersectionPoint = focusPosition + cameraDirection * t;  // 平面上の交点

        Vector3 offsetVector = new Vector3(offset.x, offset.y, 0f);  // オフセットをVector3に変換
        // The viewport spans 0 to 1, so half the offset is the distance from the centre; the camera
        // moves the other way, so (-1, -1) puts the target at the lower-left corner.
        Vector3 worldOffset = mainCamera.ViewportToWorldPoint(Vector3.zero) - mainCamera.ViewportToWorldPoint(offsetVector / 2f);
        return intersectionPoint + worldOffset;
    }
    /// <summary>
    /// Moves the camera itself, because Update skips SmoothMove during events; position and zoom
    /// both ease toward the event point and eventZoom.
    /// </summary>
    private void HandleEventFocus()
    {
        targetPosition = CalculateFocusPosition(focusTarget.position, eventFocusOffset);
        virtualCamera.m_Lens.OrthographicSize = Mathf.Lerp(virtualCamera.m_Lens.OrthographicSize, eventZoom, Time.deltaTime * smoothingSpeed);
        virtualCamera.transform.position = Vector3.Lerp(virtualCamera.transform.position, targetPosition, Time.deltaTime * smoothingSpeed);

        // ドラッグ中なら停止させる
        if (isDragging)
        {
            // A drag in progress is ended and originalPosition is replaced with the current camera
            // position, so the pose restored after the event is this one, not the one saved on
            // entry.
            isDragging = false;
            originalPosition = virtualCamera.transform.position;
        }
    }

    /// <summary>
    /// Runs after Update's SmoothMove and also sets targetPosition to originalPosition so
    /// SmoothMove pulls the same way. Once position and zoom are both within 0.1 of their goals,
    /// they snap exactly and the return ends.
    /// </summary>
    private void LateUpdate()
    {
        if (returnToOriginalPosition)
        {
            targetPosition = originalPosition;
            virtualCamera.transform.position = Vector3.Lerp(virtualCamera.transform.position, originalPosition, Time.deltaTime * smoothingSpeed);
            virtualCamera.m_Lens.OrthographicSize = Mathf.Lerp(virtualCamera.m_Lens.OrthographicSize, originalZoom, Time.deltaTime * smoothingSpeed);

            // 目標に近づいたら止める
            if (Vector3.Distance(virtualCamera.transform.position, originalPosition) < 0.1f && Mathf.Abs(virtualCamera.m_Lens.OrthographicSize - originalZoom) < 0.1f)
            {
                virtualCamera.transform.position = originalPosition;
                virtualCamera.m_Lens.OrthographicSize = originalZoom;
                returnToOriginalPosition = false;
            }
        }
    }

    /// <summary>
    /// Adds a CanvasGroup to the drag panel the first time one is missing, then sets its alpha,
    /// which fades the whole panel together.
    /// </summary>
    private void SetPanelAlpha(float alpha)
    {
        CanvasGroup canvasGroup = dragPanel.GetComponent<CanvasGroup>();
        if (canvasGroup == null)
        {
            canvasGroup = dragPanel.gameObject.AddComponent<CanvasGroup>();
        }
        canvasGroup.alpha = alpha;
    }

    private void SaveOriginalZoomAndPosition()
    {
        originalPosition = virtualCamera.transform.position;
        originalZoom = virtualCamera.m_Lens.OrthographicSize;
    }

    private void RestoreOriginalZoomAndPosition()
    {
        returnToOriginalPosition = true;
    }
}
