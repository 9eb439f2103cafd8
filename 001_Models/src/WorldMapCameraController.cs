/*
 * Drives an orthographic Cinemachine virtual camera over a world map built from selectable planes.
 * Input comes from the mouse wheel, mouse-button and drag-panel drags, focus buttons, plane
 * buttons, a distant-view button and event focus requested by other scripts. Each input path
 * writes targetPosition or the lens size, and SmoothMove eases the camera toward targetPosition
 * once per frame. Before a focus, event focus or distant view, the current view goes into one
 * saved slot so it can be restored later. Start validates the inspector lists, wires every button
 * and drag-panel trigger, and sets mainCamera and the starting target that Update relies on.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Cinemachine;
using DG.Tweening;
using System;
using System.Collections.Generic;

public class WorldMapCameraController : MonoBehaviour
{
    /// <summary>
    /// Its transform position and m_Lens.OrthographicSize are written directly.
    /// </summary>
    public CinemachineVirtualCamera virtualCamera;
    /// <summary>
    /// Indexed by currentTargetPlaneIndex. The plane's Renderer bounds limit panning and drive the
    /// position panel, and its Y height is the surface onto which focus points are projected.
    /// </summary>
    public List<Transform> targetPlanes;
    /// <summary>
    /// Start requires the same count as targetPlanes, because button i calls SwitchTargetPlane(i).
    /// </summary>
    public List<Button> planeSwitchButtons;
    public List<Transform> focusTargets;
    public List<Button> focusButtons;
    public Button distantButton;
    public Transform distantTarget;
    public RectTransform dragPanel;
    public RectTransform cameraPositionPanel;
    /// <summary>
    /// Zoom values are orthographic half-heights, so a larger value shows more map. Wheel zoom is
    /// clamped to minZoom..maxZoom, but eventZoom and distantZoom are assigned without that clamp.
    /// </summary>
    public float zoomSpeed = 2f;  // 꽦뛅殮쌈醵똑
    public float minZoom = 5f;    // 離鬼뗍玖
    public float maxZoom = 15f;   // 離渴뗍玖
    public float eventZoom = 10f;  // 慤숭뗍玖
    public float dragSpeed = 0.1f;  // 侊쌘醵똑
    public float smoothingSpeed = 5f; // 틉백醵똑
    public float distantZoom = 20f; // 육목駕뗍깊
    public bool startWithDistantFocus = false; // 놓迦駕頓炬緞륩蛟
    /// <summary>
    /// Used to index focusTargets for the default target and the initial focus, with no range
    /// check.
    /// </summary>
    public int initialFocusTargetIndex = 0; // 놓迦緞륩醵똑鑒
    /// <summary>
    /// Given in viewport fractions of the screen, not world units. CalculateFocusPosition converts
    /// them.
    /// </summary>
    public Vector2 focusOffset = Vector2.zero; // 隣뺏탤꼬훨蛟
    public Vector2 eventFocusOffset = Vector2.zero; // 慤숭뺏탤꼬훨蛟
    public Transform defaultFocusTarget; // 칵훰꺼鞫끝렀鍋

    /// <summary>
    /// Holds the mouse position from the previous frame, so each drag step uses only the movement
    /// since then.
    /// </summary>
    private Vector3 dragOrigin;
    /// <summary>
    /// Every mode writes here instead of to the camera, and SmoothMove closes the gap.
    /// </summary>
    private Vector3 targetPosition;
    /// <summary>
    /// There is a single saved slot, so saving again replaces the earlier view.
    /// </summary>
    private Vector3 originalPosition;
    private float originalZoom;
    /// <summary>
    /// Toggled by FocusOnTarget: false means the next focus press saves and moves, true means it
    /// restores.
    /// </summary>
    private bool isFocused = false; // ősירױعݮ׮ķ
    private Camera mainCamera;
    /// <summary>
    /// Set by both mouse-button and panel drags. While it is true, hovering does not change the
    /// panel alpha.
    /// </summary>
    private bool isDragging = false;
    private bool isDraggingFromPanel = false; // 甦ǽ홈다땡뺏侊쌘깃릿
    private bool returnToOriginalPosition = false; // 꿴쀼覩迦貢敦팔
    private bool eventActive = false; // 覩迦慤숭샨쭁
    private bool isDistantFocused = false; // 뎠품頓炬緞륩샨쭁
    /// <summary>
    /// Both slide positions are computed once in Start from the panel's layout at that moment.
    /// </summary>
    private Vector2 offScreenPosition; // 뺏굶륩눔
    private Vector2 onScreenPosition; // 뺏謊륩突
    private bool eventFocusActive = false; // 慤숭驕셥샨쭁

    public float normalAlpha = 0.5f; // 攣끽돕륩눔륜똑
    public float hoverAlpha = 1f; // 瀝疳돕륩눔륜똑
    /// <summary>
    /// When true, a panel drag clears isFocused, so the next focus press saves a new view instead
    /// of restoring the old one.
    /// </summary>
    public bool allowDragToCancelFocus = true; // 頓돨珂옵룔句鞍句돕밗澗

    private Vector3 eventFocusTargetPosition;
    private int currentTargetPlaneIndex = 0; // 뎠품렀鍋틱봉蕨濂

    public delegate void TargetPlaneChangedHandler();
    /// <summary>
    /// Fired on a plane switch and whenever the distant view is entered or left.
    /// </summary>
    public event TargetPlaneChangedHandler OnTargetPlaneChanged;

    public bool IsDistantFocused()
    {
        return isDistantFocused;
    }

    public bool IsEventFocusActive()
    {
        return eventFocusActive;
    }

    /// <summary>
    /// Returns null with a warning if the list is empty or the index is out of range, so callers
    /// must handle null.
    /// </summary>
    public Transform GetCurrentTargetPlane()
    {
        if (targetPlanes == null || targetPlanes.Count == 0)
        {
            Debug.LogWarning("Target planes are not assigned.");
            return null;
        }

        if (currentTargetPlaneIndex < 0 || currentTargetPlaneIndex >= targetPlanes.Count)
        {
            Debug.LogWarning("Current target plane index is out of range.");
            return null;
        }

        return targetPlanes[currentTargetPlaneIndex];
    }

    private void Start()
    {
        if (virtualCamera == null)
        {
            Debug.LogError("Cinemachine Virtual Camera is not assigned.");
            return;
        }

        if (targetPlanes == null || targetPlanes.Count == 0)
        {
            Debug.LogError("Target planes are not assigned.");
            return;
        }

        if (planeSwitchButtons == null || planeSwitchButtons.Count != targetPlanes.Count)
        {
            Debug.LogError("Plane switch buttons are not assigned or mismatch with target planes.");
            return;
        }

        if (focusTargets == null || focusTargets.Count == 0)
        {
            Debug.LogError("Focus targets are not assigned.");
            return;
        }

        if (focusButtons == null || focusButtons.Count != focusTargets.Count)
        {
            Debug.LogError("Focus buttons are not assigned or mismatch with focus targets.");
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

        if (distantButton == null)
        {
            Debug.LogError("Distant button is not assigned.");
            return;
        }

        if (distantTarget == null)
        {
            Debug.LogError("Distant target is not assigned.");
            return;
        }

        // Indexing with initialFocusTargetIndex throws if that index is outside focusTargets.
        if (defaultFocusTarget == null)
        {
            defaultFocusTarget = focusTargets[initialFocusTargetIndex];
        }

        mainCamera = Camera.main;
        // originalZoom is captured before the lens is set to the midpoint. For example, minZoom 5
        // and maxZoom 15 give 10.
        targetPosition = virtualCamera.transform.position;
        originalPosition = targetPosition;
        originalZoom = virtualCamera.m_Lens.OrthographicSize;
        virtualCamera.m_Lens.OrthographicSize = (minZoom + maxZoom) / 2; // 놓迦혤貫櫓둔눈좃떰

        // 警속뎐땍객큐
        for (int i = 0; i < focusButtons.Count; i++)
        {
            // Copying the loop variable gives each lambda its own index; capturing i directly
            // would make every button use the final value.
            int index = i;
            focusButtons[i].onClick.AddListener(() => FocusOnTarget(index));
        }

        for (int i = 0; i < planeSwitchButtons.Count; i++)
        {
            int index = i;
            planeSwitchButtons[i].onClick.AddListener(() => SwitchTargetPlane(index));
        }

        distantButton.onClick.AddListener(ToggleDistantFocus);

        // 警속땍屢홈다땡뺏膠잿慤숭
        EventTrigger trigger = dragPanel.gameObject.AddComponent<EventTrigger>();
        EventTrigger.Entry entryBeginDrag = new EventTrigger.Entry { eventID = EventTriggerType.BeginDrag };
        entryBeginDrag.callback.AddListener((eventData) => OnBeginDrag());
        trigger.triggers.Add(entryBeginDrag);

        EventTrigger.Entry entryDrag = new EventTrigger.Entry { eventID = EventTriggerType.Drag };
        entryDrag.callback.AddListener((eventData) => OnDrag());
        trigger.triggers.Add(entryDrag);

        EventTrigger.Entry entryEndDrag = new EventTrigger.Entry { eventID = EventTriggerType.EndDrag };
        entryEndDrag.callback.AddListener((eventData) => OnEndDrag());
        trigger.triggers.Add(entryEndDrag);

        EventTrigger.Entry entryPointerEnter = new EventTrigger.Entry { eventID = EventTriggerType.PointerEnter };
        // Hover alpha is skipped during a drag so the alpha set at drag start holds.
        entryPointerEnter.callback.AddListener((eventData) => { if (!isDragging) SetPanelAlpha(hoverAlpha); });
        trigger.triggers.Add(entryPointerEnter);

        EventTrigger.Entry entryPointerExit = new EventTrigger.Entry { eventID = EventTriggerType.PointerExit };
        entryPointerExit.callback.AddListener((eventData) => { if (!isDragging) SetPanelAlpha(normalAlpha); });
        trigger.triggers.Add(entryPointerExit);

        // 놓迦샙세륩눔륜똑
        SetPanelAlpha(normalAlpha);

        // ısษ뺏謊뵨窟뺏굶嬌苟깃츤
        CalculateSlidePositions();

        // 놓迦뺏謊뵨窟뺏굶嬌苟
        if (startWithDistantFocus)
        {
            SetInitialDistantFocus();
            distantButton.interactable = false; // 쏵契객큐묩櫓객
            MoveDragPanelOffScreen(false); // 놓迦뻔쓰苟꼇땡뺏膠膠
        }
        else
        {
            // Because SetInitialFocus marks the view as focused, the first focus-button press
            // restores the Start-time camera position and the lens size from before the midpoint
            // was applied.
            SetInitialFocus(initialFocusTargetIndex); // 놓迦샙굳寧땍렀鍋
            MoveDragPanelOnScreen(false); // 놓迦뻔쓰苟땡뺏膠膠
        }
    }

    private void Update()
    {
        // Zoom and both drag handlers update their targets before SmoothMove, so the eased step
        // and the position panel reflect this frame's input.
        HandleZoom();
        HandleDrag();
        if (!isDistantFocused)
        {
            HandleRightClickDrag(); // 警속錦맣덜쯤櫓摸珂옵的
        }
        SmoothMove();
        UpdateCameraPositionPanel(); // 뫘劤斤口륩蛟貫

        if (eventFocusActive)
        {
            // 쇱꿴角뤠覩迦듐샌慤숭몸謳혤句
            if ((Input.GetMouseButtonDown(0) && !EventSystem.current.IsPointerOverGameObject()) || Input.mouseScrollDelta.y != 0)
            {
                CancelEventFocus();
            }
        }
    }

    /// <summary>
    /// Left and right buttons both pan. The delta is taken from the last frame's position and
    /// applied opposite to the mouse, so the map follows the cursor.
    /// </summary>
    private void HandleRightClickDrag()
    {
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
            Vector3 diff = Input.mousePosition - dragOrigin;
            dragOrigin = Input.mousePosition;
            if (diff != Vector3.zero)
            {
                Vector3 rightDir = virtualCamera.transform.right;
                // Crossing right with world up gives a ground-plane direction regardless of camera
                // pitch. With right (1,0,0) the result is (0,0,1), so a 10-pixel upward drag at
                // dragSpeed 0.1 moves the target by (0,0,-1).
                Vector3 forwardDir = Vector3.Cross(rightDir, Vector3.up);

                // 속鷺뒤즈렷
                Vector3 move = (-rightDir * diff.x + -forwardDir * diff.y) * dragSpeed;
                targetPosition += move;
                targetPosition = ClampCameraPosition(targetPosition);
            }
        }
    }

    /// <summary>
    /// Positive scroll shrinks the size. For example, size 10, scroll 0.1 and zoomSpeed 2 give 9.8.
    /// </summary>
    private void HandleZoom()
    {
        if (isDistantFocused)
        {
            return; // 頓炬緞륩棍꼬憩렝된콘，꼇浬밗澗苟꺼
        }

        float scroll = Input.GetAxis("Mouse ScrollWheel");
        if (scroll != 0)
        {
            float newZoom = virtualCamera.m_Lens.OrthographicSize - scroll * zoomSpeed;
            if (eventFocusActive) // 흔벎늚폘든慤숭句
            {
                // Zooming in past eventZoom ends event focus and returns early, so the computed
                // size is discarded and CancelEventFocus sets its own size.
                if (newZoom < eventZoom) // 흔벎홍꼬댕黎蕨慤숭거쌈댕黎돨뗍깊
                {
                    CancelEventFocus();
                    return;
                }
            }
            virtualCamera.m_Lens.OrthographicSize = Mathf.Clamp(newZoom, minZoom, maxZoom);
        }
    }

    /// <summary>
    /// Called from Update and from OnDrag. Because dragOrigin is reset on the first call, the
    /// second call in the same frame sees a zero delta and moves nothing.
    /// </summary>
    private void HandleDrag()
    {
        if (isDistantFocused || eventFocusActive)
        {
            return; // 頓炬緞륩샨뤠圈矜쌓뙤
        }

        if (isDraggingFromPanel)
        {
            Vector3 diff = Input.mousePosition - dragOrigin;
            dragOrigin = Input.mousePosition;
            if (diff != Vector3.zero)
            {
                isDragging = true;
                // Clearing the flag means the next focus press treats the dragged view as the new
                // starting point.
                if (isFocused && allowDragToCancelFocus)
                {
                    isFocused = false; // 헝句훨蛟
                }
                Vector3 rightDir = virtualCamera.transform.right;
                Vector3 forwardDir = Vector3.Cross(rightDir, Vector3.up);

                // 속鷺뒤즈렷
                Vector3 move = (-rightDir * diff.x + -forwardDir * diff.y) * dragSpeed;
                targetPosition += move;
                targetPosition = ClampCameraPosition(targetPosition);
            }
        }
    }

    private void OnBeginDrag()
    {
        // Seeding dragOrigin here makes the first delta start at the press point rather than at a
        // stale position.
        dragOrigin = Input.mousePosition;
        isDraggingFromPanel = true;
        SetPanelAlpha(hoverAlpha); // 景욋홈다땡뺏膠돕륩눔륜똑
    }

    private void OnDrag()
    {
        HandleDrag();
    }

    private void OnEndDrag()
    {
        isDraggingFromPanel = false;
        isDragging = false;
        SetPanelAlpha(normalAlpha); // 셕炬홈다땡뺏膠빈륩눔륜똑

        // 뫘劤覩迦貢攣끽貫零
        if (isFocused)
        {
            originalPosition = virtualCamera.transform.position;
        }
    }

    /// <summary>
    /// The camera moves a fixed fraction of the remaining gap each frame. At 60 fps with speed 5,
    /// that is about 8% per frame. It snaps only when deltaTime times speed reaches 1.
    /// </summary>
    private void SmoothMove()
    {
        virtualCamera.transform.position = Vector3.Lerp(virtualCamera.transform.position, targetPosition, Time.deltaTime * smoothingSpeed);
    }

    /// <summary>
    /// Keeps the visible rectangle inside the plane's X/Z bounds, treating screen height as world
    /// Z. If the plane has no Renderer, the position is returned unclamped.
    /// </summary>
    private Vector3 ClampCameraPosition(Vector3 targetPosition)
    {
        Renderer renderer = targetPlanes[currentTargetPlaneIndex].GetComponent<Renderer>();
        if (renderer == null)
        {
            return targetPosition;
        }

        Bounds bounds = renderer.bounds;
        float currentZoom = virtualCamera.m_Lens.OrthographicSize;
        // For example, size 10 and aspect 16/9 give a view of 20 by about 35.6, so bounds of
        // -50..50 in X allow X from about -32.2 to 32.2.
        float cameraHeight = currentZoom * 2f;
        float cameraWidth = cameraHeight * mainCamera.aspect;

        float minX = bounds.min.x + cameraWidth / 2f;
        float maxX = bounds.max.x - cameraWidth / 2f;
        float minZ = bounds.min.z + cameraHeight / 2f;
        float maxZ = bounds.max.z - cameraHeight / 2f;

        targetPosition.x = Mathf.Clamp(targetPosition.x, minX, maxX);
        targetPosition.z = Mathf.Clamp(targetPosition.z, minZ, maxZ);

        return targetPosition;
    }

    /// <summary>
    /// Works as a toggle. The first press saves the view and targets focus index; the next press
    /// restores the saved view whatever index is passed. The zoom level is not changed by focusing.
    /// </summary>
    private void FocusOnTarget(int index)
    {
        // Leaving the distant view here resets its flag, button and panel before the normal toggle
        // runs.
        if (isDistantFocused)
        {
            RestoreOriginalZoomAndPosition();
            isDistantFocused = false;
            distantButton.interactable = true;
            MoveDragPanelOnScreen(true); // 뻔쓰苟땡뺏膠맣
            OnTargetPlaneChanged?.Invoke(); // listeners show this plane's markers again
        }

        if (isFocused)
        {
            RestoreOriginalZoomAndPosition(); // 離빨覩迦貢攣끽
        }
        else
        {
            // 괏닸覩迦貢攣끽貫零뵨뗍깊
            originalPosition = virtualCamera.transform.position;
            originalZoom = virtualCamera.m_Lens.OrthographicSize;
            targetPosition = CalculateFocusPosition(focusTargets[index].position, focusOffset);
        }
        isFocused = !isFocused;
    }

    /// <summary>
    /// Called from outside. A repeat call while event focus is active is ignored, and
    /// UpdateEventFocusTarget is used to move the target instead. Zoom jumps to eventZoom, while
    /// the position eases.
    /// </summary>
    public void FocusOnEventTarget(Vector3 focusPosition)
    {
        if (eventFocusActive)
        {
            return; // 흔벎궐욥쏵契慤숭驕셥，옵鹿路릿慤숭
        }

        // 셔苟륩蛟
        eventFocusTargetPosition = CalculateFocusPosition(focusPosition, eventFocusOffset);
        SaveOriginalZoomAndPosition();
        targetPosition = eventFocusTargetPosition;
        virtualCamera.m_Lens.OrthographicSize = eventZoom;
        eventFocusActive = true;
        MoveDragPanelOffScreen(true); // 溝固窟뺏굶苟
    }

    /// <summary>
    /// Does nothing unless event focus is active. This lets a caller track a moving point without
    /// saving the view again.
    /// </summary>
    public void UpdateEventFocusTarget(Vector3 newFocusPosition)
    {
        if (eventFocusActive)
        {
            eventFocusTargetPosition = CalculateFocusPosition(newFocusPosition, eventFocusOffset);
            targetPosition = eventFocusTargetPosition;
        }
    }

    private void ToggleDistantFocus()
    {
        // Event focus is cancelled first, so its flag is cleared before the distant view saves and
        // replaces the view.
        if (eventFocusActive)
        {
            CancelEventFocus();
        }

        if (isDistantFocused)
        {
            RestoreOriginalZoomAndPosition();
            distantButton.interactable = true;
            MoveDragPanelOnScreen(true); // 뻔쓰苟땡뺏膠맣
        }
        else
        {
            SaveOriginalZoomAndPosition();
            targetPosition = CalculateFocusPosition(distantTarget.position, focusOffset);
            virtualCamera.m_Lens.OrthographicSize = distantZoom; // 殮쌈돕땡頓炬緞륩覩똑
            // With the button disabled, the distant view is normally left through FocusOnTarget or
            // SwitchTargetPlane, which reset this state themselves.
            distantButton.interactable = false; // 쏵契객큐묩櫓客
            MoveDragPanelOffScreen(true); // 뻔쓰苟꼇땡뺏膠膠
        }
        isDistantFocused = !isDistantFocused;
        OnTargetPlaneChanged?.Invoke(); // 뇰랙권寮慤숭
    }

    /// <summary>
    /// Restores the saved view but raises the size to at least minZoom. For example, a saved 3 with
    /// minZoom 5 gives 5, while a saved 12 stays 12. The panel returns only outside the distant
    /// view.
    /// </summary>
    private void CancelEventFocus()
    {
        if (!eventFocusActive) return;
        
        // 혤句멕돌離鬼뗍깊綱冷覩迦貢攣끽
        float minZoomValue = originalZoom < minZoom ? minZoom : originalZoom;
        virtualCamera.m_Lens.OrthographicSize = minZoomValue;
        targetPosition = originalPosition; // 륜뺐槨覩迦貢攣끽귀零
        eventFocusActive = false;
        if (!isDistantFocused)
        {
            MoveDragPanelOnScreen(true); // 혤句慤숭뺏謊뻔쓰苟
        }
    }

    private void SwitchTargetPlane(int index)
    {
        if (index < 0 || index >= targetPlanes.Count)
        {
            Debug.LogError("Invalid target plane index.");
            return;
        }

        // The index is set first so that clamping, projection and the position panel all use the
        // new plane.
        currentTargetPlaneIndex = index;

        if (isDistantFocused) // 흔벎뎠품頓炬緞륩，써監緞륩쾨릿
        {
            RestoreOriginalZoomAndPosition();
            isDistantFocused = false;
            distantButton.interactable = true;
            MoveDragPanelOnScreen(true); // 뻔쓰苟땡뺏膠맣
            // The restored size is brought back into range. For example, a saved 20 with maxZoom
            // 15 becomes 15.
            virtualCamera.m_Lens.OrthographicSize = Mathf.Clamp(virtualCamera.m_Lens.OrthographicSize, minZoom, maxZoom); // 렷랬뗍깊렀鍋
        }

        // The target becomes the renderer bounds center on all three axes, then the coroutine
        // zooms out to maxZoom.
        targetPosition = GetTargetPlaneCenter(index);
        StartCoroutine(SmoothZoomToMax());
        OnTargetPlaneChanged?.Invoke(); // 뇰랙렀鍋롸잿慤숭
    }

    /// <summary>
    /// time grows by deltaTime times smoothingSpeed, so at speed 5 the zoom reaches maxZoom after
    /// about 0.2 s. If the start size is already at or above maxZoom, the loop is skipped and the
    /// size is set to maxZoom.
    /// </summary>
    private System.Collections.IEnumerator SmoothZoomToMax()
    {
        float startZoom = virtualCamera.m_Lens.OrthographicSize;
        float time = 0;

        while (virtualCamera.m_Lens.OrthographicSize < maxZoom)
        {
            time += Time.deltaTime * smoothingSpeed;
            virtualCamera.m_Lens.OrthographicSize = Mathf.Lerp(startZoom, maxZoom, time);
            yield return null;
        }

        virtualCamera.m_Lens.OrthographicSize = maxZoom;
    }

    /// <summary>
    /// Returns the world origin, with an error log, when the plane has no Renderer.
    /// </summary>
    private Vector3 GetTargetPlaneCenter(int index)
    {
        Renderer renderer = targetPlanes[index].GetComponent<Renderer>();
        if (renderer == null)
        {
            Debug.LogError("Target plane does not have a Renderer component.");
            return Vector3.zero;
        }

        return renderer.bounds.center;
    }

    /// <summary>
    /// Slides the point along the camera's forward ray until it reaches the plane's height, so it
    /// appears at the same screen spot. forward.y must be nonzero. For example, forward.y -0.5,
    /// point y 2 and plane y 0 give scale 4 and a result at y 0.
    /// </summary>
    private Vector3 CalculateFocusPosition(Vector3 focusPosition, Vector2 offset)
    {
        float planeY = targetPlanes[currentTargetPlaneIndex].position.y;
        Vector3 cameraForward = virtualCamera.transform.forward;
        float scale = (planeY - focusPosition.y) / cameraForward.y;

        Vector3 focusPositionOnPlane = focusPosition + cameraForward * scale;

        // 셕炬톨왯峯溝固토零
        Vector3 offsetPosition = new Vector3(offset.x, offset.y, 0);
        // The difference of two viewport points is a world vector. With an orthographic main
        // camera, an offset of (0.1, 0) shifts the point by a tenth of the view width along the
        // camera's right.
        Vector3 offsetWorldPosition = mainCamera.ViewportToWorldPoint(offsetPosition) - mainCamera.ViewportToWorldPoint(Vector3.zero);

        return focusPositionOnPlane + offsetWorldPosition;
    }

    private void SetPanelAlpha(float alpha)
    {
        // A CanvasGroup is added on first use if the panel lacks one.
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

    /// <summary>
    /// The zoom snaps immediately, while the position eases there through SmoothMove.
    /// </summary>
    private void RestoreOriginalZoomAndPosition()
    {
        // Eases back to the view saved before the focus or the overview.
        returnToOriginalPosition = true;
        targetPosition = originalPosition;
        virtualCamera.m_Lens.OrthographicSize = originalZoom;
    }

    /// <summary>
    /// The camera is snapped so the scene opens without easing. No view is saved, so the restore
    /// slot keeps the Start-time values.
    /// </summary>
    private void SetInitialDistantFocus()
    {
        targetPosition = CalculateFocusPosition(distantTarget.position, focusOffset);
        virtualCamera.m_Lens.OrthographicSize = distantZoom; // 殮쌈돕땡頓炬緞륩覩똑
        virtualCamera.transform.position = targetPosition;
        isDistantFocused = true;
        distantButton.interactable = false;
    }

    /// <summary>
    /// The position is snapped onto the target, and the lens keeps the midpoint size set in Start.
    /// </summary>
    private void SetInitialFocus(int index)
    {
        targetPosition = CalculateFocusPosition(focusTargets[index].position, focusOffset);
        virtualCamera.transform.position = targetPosition;
        isFocused = true;
    }

    private void UpdateCameraPositionPanel()
    {
        if (cameraPositionPanel == null || targetPlanes[currentTargetPlaneIndex] == null)
        {
            return;
        }

        if (isDistantFocused)
        {
            cameraPositionPanel.gameObject.SetActive(false);
            return;
        }
        else
        {
            cameraPositionPanel.gameObject.SetActive(true);
        }

        Renderer renderer = targetPlanes[currentTargetPlaneIndex].GetComponent<Renderer>();
        if (renderer == null)
        {
            return;
        }

        // The panel is sized from the view's world extent, which is used directly as UI units.
        Bounds bounds = renderer.bounds;
        float aspect = mainCamera.aspect;
        float cameraSize = virtualCamera.m_Lens.OrthographicSize * 2f;
        float panelWidth = cameraSize * aspect;

        cameraPositionPanel.sizeDelta = new Vector2(panelWidth, cameraSize);

        Vector3 currentPosition = virtualCamera.transform.position;
        // The fraction is mirrored. For example, with bounds X from 0 to 100, camera X 25 gives
        // anchor 0.75, and the bounds minimum maps to 1.
        float normalizedX = 1 - (currentPosition.x - bounds.min.x) / bounds.size.x;
        float normalizedZ = 1 - (currentPosition.z - bounds.min.z) / bounds.size.z;

        cameraPositionPanel.anchorMin = new Vector2(normalizedX, normalizedZ);
        cameraPositionPanel.anchorMax = new Vector2(normalizedX, normalizedZ);
        // The anchored offset is kept within the drag panel's width and height.
        cameraPositionPanel.anchoredPosition = new Vector2(Mathf.Clamp(cameraPositionPanel.anchoredPosition.x, 0 , dragPanel.rect.width), Mathf.Clamp(cameraPositionPanel.anchoredPosition.y, 0, dragPanel.rect.height));
    }

    private void CalculateSlidePositions()
    {
        // 셕炬빈流땍貫
        offScreenPosition = new Vector2(-dragPanel.rect.width, dragPanel.anchoredPosition.y);
        onScreenPosition = dragPanel.anchoredPosition;
    }

    private void MoveDragPanelOffScreen(bool animate)
    {
        if (animate)
        {
            // DOTween slides the panel over 0.5 s. The non-animated branch is used at startup.
            dragPanel.DOAnchorPos(offScreenPosition, 0.5f).SetEase(Ease.InOutQuad);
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
            dragPanel.DOAnchorPos(onScreenPosition, 0.5f).SetEase(Ease.InOutQuad);
        }
        else
        {
            dragPanel.anchoredPosition = onScreenPosition;
        }
    }
}
