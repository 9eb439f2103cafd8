/*
 * Moves a player through a set of rooms. groundPlaneIndex selects, from three parallel lists, the
 * room object to show, a start position, and a mesh generator. The generator's first collider
 * bounds walking, and its optional second collider blocks it. Update moves the player with
 * camera-relative axis input, accepting a step only when a downward ray hits the boundary and
 * misses every no-entry collider. On E it tries event colliders first and plain room-switch
 * colliders only if no event started, then checks special colliders on every press. An event saves
 * the position and index, fades to the target room and sets cameraControl.eventFlag.
 * ChangeGroundPlaneIndexWithFade clears that flag and, on returning to the saved index, restores
 * the saved position.
 */
using UnityEngine;
using UnityEngine.Events;
using Cinemachine;
using Fungus;
using System;
using System.Collections.Generic;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class RoomPlayerMovement : MonoBehaviour
{
    /// <summary>
    /// An area that, when E is pressed inside it, switches directly to room associatedIndex. Its
    /// canvas is shown while the player stands inside.
    /// </summary>
    [System.Serializable]
    public class ColliderInfo
    {
        public MeshCollider collider;           // メッシュコライダー
        public int associatedIndex;             // インデックス
        public GameObject canvas;               // 関連するキャンバス
    }

    /// <summary>
    /// An area whose E press starts a fading event in room targetIndex. A relatedGroupedObjectIndex
    /// outside the range of characterManager.groupedObjects, such as the default -1, turns off the
    /// selection check. isBed makes the player pass that check and restores HP on the way back.
    /// </summary>
    [System.Serializable]
    public class EventColliderInfo
    {
        public MeshCollider collider;          // メッシュコライダー
        public int targetIndex;                // 移動先のインデックス
        public GameObject canvas;              // 関連するキャンバス
        public bool isBed;                     // ベッドかどうか
        public int relatedGroupedObjectIndex = -1; // 関連付けるGroupedObjectのインデックス
        public string eventname;
    }

    /// <summary>
    /// An area whose onInteract is invoked when E is pressed inside it.
    /// </summary>
    [System.Serializable]
    public class SpecialColliderInfo
    {
        public MeshCollider collider;          // メッシュコライダー
        public GameObject canvas;              // 関連するキャンバス
        public UnityEvent onInteract;          // インタラクト時に呼び出されるイベント
    }

    /// <summary>
    /// If several owned items have mappings, the largest groundPlaneIndex among them is used.
    /// </summary>
    [System.Serializable]
    public class ItemGroundPlaneMapping
    {
        public int itemId;                     // アイテムのID
        public int groundPlaneIndex;           // アイテムを持っている場合に設定するgroundPlaneIndex
    }

    public List<ColliderInfo> colliderInfos = new List<ColliderInfo>(); // 複数のコライダー情報
    public List<EventColliderInfo> eventColliderInfos = new List<EventColliderInfo>(); // イベントコライダー情報
    public List<SpecialColliderInfo> specialColliderInfos = new List<SpecialColliderInfo>(); // 特殊コライダー情報
    /// <summary>
    /// meshGenerators, startPositions and roomObjects are indexed together by groundPlaneIndex. All
    /// three need a non-null entry at the current index, or the room switch is refused.
    /// </summary>
    public List<PolygonMeshColliderGenerator> meshGenerators; // メッシュコライダージェネレーターのリスト
    public List<Transform> startPositions; // スタートポジションのリスト
    public List<GameObject> roomObjects; // ルームオブジェクトのリスト
    public List<ItemGroundPlaneMapping> itemGroundPlaneMappings = new List<ItemGroundPlaneMapping>(); // アイテムとgroundPlaneIndexのマッピングリスト
    public float moveSpeed = 5.0f;
    /// <summary>
    /// Compared with right, up and forward only. Any other vector leaves the camera target at the
    /// player's position.
    /// </summary>
    public Vector3 railAxis = Vector3.right; // レールの軸方向（移動方向）
    public Camera mainCamera; // メインカメラ
    /// <summary>
    /// On the axis given by railAxis the offset is added to the player's coordinate. On the two
    /// axes that are not up, the offset is used as an absolute coordinate.
    /// </summary>
    public Vector3 cameraOffset; // カメラのオフセット
    /// <summary>
    /// Because this field is public, a change made to it from outside is picked up by Update's
    /// comparison with previousGroundPlaneIndex.
    /// </summary>
    public int groundPlaneIndex; // 現在の groundPlaneIndex
    public float cameraHeight = 5f; // カメラの高さ
    public float cameraVerticalAngle = 30f; // カメラの垂直角度
    public float lookAtHeightOffset = 1.5f; // 注視点の高さオフセット
    public float eventCameraHeight = 3f; // イベント時のカメラの高さ
    public float eventCameraVerticalAngle = 45f; // イベント時のカメラの垂直角度
    public float eventLookAtHeightOffset = 2f; // イベント時の注視点の高さオフセット
    public float cameraSmoothTime = 0.5f; // カメラのスムーズ時間
    public Animator animator;
    public bool isMoving;
    // 各種コンポーネント
    public CanvasToggleController canvasToggleController;
    public CameraControl cameraControl;
    public FadeInOut fadeInOut;
    public PlayerStatusData playerStatusData;
    public EventCharacterManager characterManager;
    public CharacterFollower characterFollower;
    public GoodsInventory goodsInventory;
    public ShopInventoryManager shopInventoryManager;

    private Vector3 moveDirection;
    /// <summary>
    /// Null until a room update succeeds. While it is null, Update does nothing after the canvas
    /// check.
    /// </summary>
    private MeshCollider movementBoundaryCollider;
    private Vector3 closestEdgeDirection;
    private List<MeshCollider> noEntryColliders = new List<MeshCollider>();
    public bool isEventMoving = false; // イベント移動中フラグ
    /// <summary>
    /// Set on each event collider check that has a valid group index, bed or not, to whether that
    /// group is currently selected.
    /// </summary>
    public bool isInteractedBedEvent = false; // ベットに触った時のフラグ
    private bool isChangingGroundPlane = false; // ground plane 変更中フラグ
    /// <summary>
    /// Set by a bed event and used up by the next ChangeGroundPlaneIndexWithFade.
    /// </summary>
    private bool shouldRecoverHP = false; // HP回復フラグ
    private Vector3 savedPlayerPosition; // 保存されたプレイヤー位置
    /// <summary>
    /// hasSavedPosition, not this -1, decides whether a saved state exists.
    /// </summary>
    private int savedGroundPlaneIndex = -1; // 保存されたgroundPlaneIndex
    private bool hasSavedPosition = false; // プレイヤーの位置が保存されているか
    /// <summary>
    /// UpdateRoomBasedOnGroundPlaneIndex updates this only after a successful switch, and
    /// CheckForColliderSelection sets it too. Any other mismatch is handled by Update as an outside
    /// change.
    /// </summary>
    private int previousGroundPlaneIndex = -1; // 前回のgroundPlaneIndex
    /// <summary>
    /// SmoothDamp's velocity state. It must persist between frames for the easing to be continuous.
    /// </summary>
    private Vector3 cameraVelocity = Vector3.zero; // カメラの速度

    /// <summary>
    /// Static, so subscribers hear changes from every instance of this component.
    /// </summary>
    public static event Action<int> OnGroundPlaneIndexChanged;  // ground plane の変更通知
    public event Action OnEventStart; // イベント開始時
    public event Action OnEventEnd;   // イベント終了時
    public event Action<string> OnEventStartWithName; // イベント名付きで通知
    public event Action<string> OnEventEndWithName; // イベント名付きで終了を通知
    public event Action<int> OnEventStartWithIndex; // インデックス付きリスナーに送信するためのイベント
    public event Action OnMoveToSavedPosition; // 保存された位置に移動するイベント

    void Start()
    {
        // ShopInventoryManagerのイベントに登録
        if (shopInventoryManager != null)
        {
            // Each shop level change re-runs the item check, which can start a fading room switch.
            shopInventoryManager.OnShopLevelChanged += SetGroundPlaneIndexBasedOnItems;
        }


        // 初期化時に一度だけチェック
        SetGroundPlaneIndexBasedOnItems();
        // When an owned item matches, the room is switched by the fade coroutine. Otherwise only
        // the index is set, and this coroutine places the room once the colliders exist.
        StartCoroutine(WaitForMeshColliders());
    }

    private void ReloadCurrentScene()
    {
        StartCoroutine(ReloadCurrentSceneWithFade());
    }

    /// <summary>
    /// The scene is loaded only after Fade(true, 1f), called once per frame, returns true.
    /// </summary>
    private IEnumerator ReloadCurrentSceneWithFade()
    {
        // フェードアウトを開始
        while (!fadeInOut.Fade(true, 1f))
        {
            yield return null;
        }

        // シーンをリロード
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// Waits for each generator in list order. If one never gets a first collider, the room is
    /// never set up and movement stays disabled.
    /// </summary>
    IEnumerator WaitForMeshColliders()
    {
        // すべてのmeshGeneratorsが初期化されるまで待つ
        foreach (var generator in meshGenerators)
        {
            while (generator.firstMeshCollider == null)
            {
                yield return null; // 次のフレームまで待つ
            }
        }

        // すべてのmeshGeneratorsが初期化された後に、UpdateRoomBasedOnGroundPlaneIndexを呼ぶ
        UpdateRoomBasedOnGroundPlaneIndex();

        // The camera is snapped after the player is placed, because its target is computed from
        // transform.position.
        SetCameraPositionInstant();
    }

    void Update()
    {
        // Canvasが表示されている場合は何もしない
        if (canvasToggleController != null && canvasToggleController.IsCanvasVisible())
        {
            // While a canvas is open, the animation is stopped and movement, E handling and camera
            // updates are all skipped.
            animator.SetBool("isMove", false);
            return;
        }

        if (movementBoundaryCollider == null)
        {
            return;
        }

        // During fades the animator's isMove keeps whatever value it last had.
        if (isEventMoving || isChangingGroundPlane)
        {
            return; // イベント移動中または ground plane 変更中は移動を無視
        }

        // カメラの方向に基づいて移動方向を決定
        Vector3 camForward = mainCamera.transform.forward;
        Vector3 camRight = mainCamera.transform.right;

        // Flattening keeps movement horizontal even though the camera is tilted.
        camForward.y = 0f; // カメラの前方ベクトルからy成分を除外
        camRight.y = 0f; // カメラの右方向ベクトルからy成分を除外

        camForward.Normalize(); // カメラの前方ベクトルを正規化
        camRight.Normalize(); // カメラの右方向ベクトルを正規化

        float horizontal = Input.GetAxis("Horizontal");
        float vertical = Input.GetAxis("Vertical");
        // Normalizing gives zero or unit length, so any axis input moves at full speed. For
        // example, horizontal 0.2 with vertical 0 becomes exactly camRight.
        moveDirection = (camForward * vertical + camRight * horizontal).normalized;

        // 移動方向がゼロでない場合、新しい位置を計算
        if (moveDirection.magnitude >= 0.1f)
        {
            // A step is moveSpeed × deltaTime long: 5 × 0.02 = 0.1 units at 50 fps.
            Vector3 targetPosition = transform.position + moveDirection * moveSpeed * Time.deltaTime;

            // メッシュコライダー内にあるかチェック
            if (IsPointInsideMeshCollider(movementBoundaryCollider, targetPosition))
            {
                // 侵入禁止範囲内にあるかチェック
                if (!IsPointInsideNoEntryZone(targetPosition))
                {
                    transform.position = targetPosition;
                }
                else
                {
                    Debug.LogWarning("移動が制限されました。ターゲット位置が侵入禁止範囲内にあります。");
                }
            }
            else
            {
                Debug.LogWarning("移動が制限されました。ターゲット位置が移動可能範囲外にあります。");
            }
        }

        // カメラコントロールのフラグをチェック
        if (groundPlaneIndex != previousGroundPlaneIndex)
        {
            if (cameraControl.eventFlag)
            {
                // フェードアウト処理を開始
                StartCoroutine(ChangeGroundPlaneIndexWithFade(groundPlaneIndex));
            }
            else
            {
                // 通常の更新処理
                UpdateRoomBasedOnGroundPlaneIndex();
                SetCameraPositionInstant();
            }
        }

        // キーが押された場合に、プレイヤーのコリジョンに各コライダーが接触しているかを検知し、接触した場合に groundPlaneIndex を置き換え
        if (Input.GetKeyDown(KeyCode.E) && !CheckForEventColliderSelection())
        {
            CheckForColliderSelection();
        }

        // 特殊コライダーのインタラクトをチェック
        if (Input.GetKeyDown(KeyCode.E))
        {
            CheckForSpecialColliderInteraction();
        }

        // Runs after the special collider check, so it sets those canvases again from the same
        // containment test.
        UpdateCanvasVisibility();

        // カメラの位置をスムーズに更新
        if (cameraControl.eventFlag)
        {
            UpdateCameraPositionSmooth();
        }
        else
        {
            SetCameraPositionInstant();
        }

        animator.SetBool("isMove", IsPlayerMoving());
        // プレイヤーの回転をカメラの向きに基づいて変更
        UpdatePlayerRotationBasedOnCamera();
    }

    private void SetGroundPlaneIndexBasedOnItems()
    {
        // -1 means no owned item matched. If items mapped to 2 and 5 are owned, 5 is chosen.
        int highestPriorityIndex = -1;

        foreach (var mapping in itemGroundPlaneMappings)
        {
            // A mapping counts when any entry in the inventory list has its item ID.
            if (goodsInventory.goodsInventory.Find(g => g.id == mapping.itemId) != null)
            {
                if (mapping.groundPlaneIndex > highestPriorityIndex)
                {
                    highestPriorityIndex = mapping.groundPlaneIndex;
                }
            }
        }

        if (highestPriorityIndex != -1)
        {
            StartCoroutine(ChangeGroundPlaneIndexWithFade(highestPriorityIndex));
            Debug.Log($"アイテムに基づいてgroundPlaneIndexを {highestPriorityIndex} に設定しました。");
        }
        else
        {
            // Only the field changes here. The room itself is applied by WaitForMeshColliders at
            // startup, or later by Update's change check.
            groundPlaneIndex = 0; // デフォルトのgroundPlaneIndex
            Debug.LogWarning("指定されたアイテムがインベントリに存在しないため、groundPlaneIndexを0に設定します。");
        }
    }

    public bool IsPlayerMoving()
    {
        // moveDirection is zero or unit length, so this means "there is input this frame".
        return moveDirection.magnitude > 0.1f;
    }

    private void UpdatePlayerRotationBasedOnCamera()
    {
        // Only the first child is rotated, so the root's position and movement are unaffected. The
        // component needs at least one child.
        Transform playerModel = transform.GetChild(0);

        // カメラと移動方向の向きをy成分を除去して比較
        Vector3 camForward = mainCamera.transform.forward;
        Vector3 camRight = mainCamera.transform.right;
        Vector3 moveDir = moveDirection;

        camForward.y = 0f;
        camRight.y = 0f;

        camForward.Normalize();
        camRight.Normalize();

        // The dot products classify the direction. Pure forward gives (1, 0) and -90°. A diagonal
        // (0.71, 0.71) falls into the sideways branch. With no input both are 0 and the facing is
        // kept.
        float dotForward = Vector3.Dot(moveDir, camForward);
        float dotRight = Vector3.Dot(moveDir, camRight);

        // 前後方向のみに移動している場合の回転
        if (Mathf.Abs(dotForward) > 0.1f && Mathf.Abs(dotRight) <= 0.1f)
        {
            if (dotForward > 0)
            {
                // Forward and right share -90°, and back and left share 90°, so the model only
                // ever faces one of two directions.
                playerModel.localRotation = Quaternion.Euler(0f, -90f, 0f); // カメラ前方向に進んでいる場合
            }
            else
            {
                playerModel.localRotation = Quaternion.Euler(0f, 90f, 0f); // カメラ後方向に進んでいる場合
            }
        }
        else
        {
            // 左右方向に移動している場合の回転
            if (Mathf.Abs(dotRight) > 0.1f)
            {
                if (dotRight < 0)
                {
                    playerModel.localRotation = Quaternion.Euler(0f, 90f, 0f); // カメラ左方向に進んでいる場合
                }
                else if (dotRight > 0)
                {
                    playerModel.localRotation = Quaternion.Euler(0f, -90f, 0f); // カメラ右方向に進んでいる場合
                }
            }
        }
    }

    private bool CheckForEventColliderSelection()
    {
        foreach (var colliderInfo in eventColliderInfos)
        {
            // The first collider in list order that contains the player and is not skipped below
            // starts its event.
            if (IsPointInsideMeshCollider(colliderInfo.collider, transform.position))
            {
                // The selection check runs only while characterFollower.isVisible is false. When
                // it is true, any containing event collider starts its event.
                if (!characterFollower.isVisible) // キャラクターが表示されているかチェック
                {
                    // 関連付けられた GroupedObject の active を確認
                    if (colliderInfo.relatedGroupedObjectIndex >= 0 && colliderInfo.relatedGroupedObjectIndex < characterManager.groupedObjects.Count)
                    {
                        EventCharacterManager.GroupedObject groupedObject = characterManager.groupedObjects[colliderInfo.relatedGroupedObjectIndex];

                        bool isActive = characterManager.currentSelectedObjects.Contains(groupedObject);
                        isInteractedBedEvent = isActive;

                        if (!isActive)
                        {
                            // A bed starts even when its group is not selected. Another collider
                            // is skipped, and the search moves on to the next one.
                            if(!colliderInfo.isBed)
                            {
                                Debug.Log("関連付けられたGroupedObjectがアクティブでないため、インタラクトできません。");
                                continue;
                            }
                        }
                    }
                }

                // The coroutine has already run up to its first yield, so isEventMoving is set
                // before this returns.
                StartCoroutine(EventMoveCoroutine(colliderInfo));
                return true;
            }
        }
        return false;
    }

    private void CheckForSpecialColliderInteraction()
    {
        // Every special collider containing the player fires, not just the first, and the canvases
        // of the others are hidden.
        foreach (var colliderInfo in specialColliderInfos)
        {
            if (IsPointInsideMeshCollider(colliderInfo.collider, transform.position))
            {
                colliderInfo.onInteract.Invoke(); // イベントを実行
                Debug.Log("特殊コライダー上でインタラクトしました。イベントを実行します。");

                // コライダー上にいる場合にのみキャンバスオブジェクトをアクティブに設定
                if (colliderInfo.canvas != null)
                {
                    colliderInfo.canvas.SetActive(true);
                }
            }
            else
            {
                // コライダー上にいない場合にはキャンバスオブジェクトを非アクティブに設定
                if (colliderInfo.canvas != null)
                {
                    colliderInfo.canvas.SetActive(false);
                }
            }
        }
    }

    //コライダー選択およびキャラクター選択によるグランドプレインイベントを使用するためのマネージャー
    private IEnumerator EventMoveCoroutine(EventColliderInfo info)
    {
        // Set before the first yield, so Update ignores input from this frame until the fade-in is
        // done.
        isEventMoving = true;

        if (canvasToggleController != null && canvasToggleController.IsCanvasVisible())
        {
            canvasToggleController.ToggleCanvas();
        }

        // 現在の groundPlaneIndex とプレイヤー位置を保存
        SaveCurrentState();

        // フェードアウト
        while(!fadeInOut.Fade(true, 1f))
        {
            yield return null;
        }

        // 関連するCanvasを非アクティブにする
        if (info.canvas != null)
        {
            info.canvas.SetActive(false);
        }

        // 目標位置に移動
        groundPlaneIndex = info.targetIndex;
        // If targetIndex is invalid for any list, this logs and returns, and the steps below still
        // run.
        UpdateRoomBasedOnGroundPlaneIndex();
        // The snap uses whatever eventFlag was in effect. Once isEventMoving clears, Update eases
        // the camera to the event settings.
        SetCameraPositionInstant();

        // eventFlag を true に設定
        cameraControl.eventFlag = true;

        if(info.isBed)
        {
            // HP is restored on the fade back, not now.
            shouldRecoverHP = true;
        }

        // イベント開始をイベントで通知
        int infoIndex = eventColliderInfos.IndexOf(info);
        // These two fire while the screen is still faded out, and OnEventStart fires only after
        // the fade-in.
        OnEventStartWithName?.Invoke(info.eventname);
        OnEventStartWithIndex?.Invoke(infoIndex); // インデックスを渡す

        // フェードイン
        while (!fadeInOut.Fade(false, 1f))
        {
            yield return null;
        }

        OnEventStart?.Invoke();

        isEventMoving = false;
    }

    private void SaveCurrentState()
    {
        // There is only one save slot, so a second event overwrites the first one's position and
        // index.
        savedPlayerPosition = transform.position;
        savedGroundPlaneIndex = groundPlaneIndex;
        hasSavedPosition = true;
    }

    void CheckForColliderSelection()
    {
        foreach (var colliderInfo in colliderInfos)
        {
            if (IsPointInsideMeshCollider(colliderInfo.collider, transform.position))
            {
                // The first containing collider wins. The switch is immediate, with no fade, and
                // the player goes to that room's start position.
                groundPlaneIndex = colliderInfo.associatedIndex;
                UpdateRoomBasedOnGroundPlaneIndex();
                Debug.Log($"groundPlaneIndexを {colliderInfo.associatedIndex} に設定しました。");

                // イベントを呼び出す
                OnGroundPlaneIndexChanged?.Invoke(groundPlaneIndex);

                // ここで状態を保存
                previousGroundPlaneIndex = groundPlaneIndex; // 現在のgroundPlaneIndexを保存
                return;
            }
        }
    }
    private IEnumerator ChangeGroundPlaneIndexWithFade(int newGroundPlaneIndex)
    {
        // Set before the first yield, so Update stays idle for the whole fade.
        isChangingGroundPlane = true;

        // フェードアウト
        while (!fadeInOut.Fade(true, 1f))
        {
            yield return null;
        }

        groundPlaneIndex = newGroundPlaneIndex;

        // Applied while the screen is dark, which puts the player at the room's start position.
        // eventFlag is then cleared, so the camera snaps using the normal settings.
        UpdateRoomBasedOnGroundPlaneIndex();

        // eventFlag を false に設定
        cameraControl.eventFlag = false;

        // 記憶したgroundPlaneIndexとプレイヤー位置をここで復帰させる
        if (hasSavedPosition && groundPlaneIndex == savedGroundPlaneIndex)
        {
            // Restored only when coming back to the saved room. For example, saved index 2, an
            // event to 4, then back to 2 replaces the start position with the saved spot.
            // hasSavedPosition is never cleared in this class, so every later return to 2 restores
            // it too.
            transform.position = savedPlayerPosition;
            SetCameraPositionInstant();
            OnMoveToSavedPosition?.Invoke();
        }
        else
        {
            SetCameraPositionInstant();
        }

        if(shouldRecoverHP)
        {
            // A full heal after a bed event.
            playerStatusData.hp = playerStatusData.maxhp;
            shouldRecoverHP = false;
        }

        // フェードイン
        while (!fadeInOut.Fade(false, 1f))
        {
            yield return null;
        }
        // Listeners receive the text form of the saved position.
        OnEventEndWithName?.Invoke(savedPlayerPosition.ToString());
        OnEventEnd?.Invoke();
        isChangingGroundPlane = false;
    }

    /// <summary>
    /// A canvas shared by several colliders stays visible if any one of them contains the player,
    /// since the values are OR-ed into one dictionary before any SetActive. An entry with no canvas
    /// is skipped.
    /// </summary>
    void UpdateCanvasVisibility()
    {
        // Canvases of entries with a null canvas are never touched. Every other canvas is set on
        // every frame, even when its state is unchanged.
        Dictionary<GameObject, bool> canvasVisibility = new Dictionary<GameObject, bool>();

        foreach (var colliderInfo in colliderInfos)
        {
            if (colliderInfo.canvas == null) continue;
            if (!canvasVisibility.ContainsKey(colliderInfo.canvas))
            {
                canvasVisibility[colliderInfo.canvas] = false;
            }

            if (IsPointInsideMeshCollider(colliderInfo.collider, transform.position))
            {
                canvasVisibility[colliderInfo.canvas] = true;
                Debug.Log($"現在地はコライダー {colliderInfo.associatedIndex} 上にあります。");
            }
        }

        foreach (var eventColliderInfo in eventColliderInfos)
        {
            if (eventColliderInfo.canvas == null) continue;
            if (!canvasVisibility.ContainsKey(eventColliderInfo.canvas))
            {
                canvasVisibility[eventColliderInfo.canvas] = false;
            }

            if (IsPointInsideMeshCollider(eventColliderInfo.collider, transform.position))
            {
                // While the follower is hidden, a checked entry (valid index, not a bed) shows its
                // canvas only if its group is selected. Other entries, and every entry while the
                // follower is visible, show it whenever the player is inside.
                if (!characterFollower.isVisible) // キャラクターが表示されているかチェック
                {
                    // 関連付けられた GroupedObject の active を確認
                    if (eventColliderInfo.relatedGroupedObjectIndex >= 0 && eventColliderInfo.relatedGroupedObjectIndex < characterManager.groupedObjects.Count && !eventColliderInfo.isBed)
                    {
                        EventCharacterManager.GroupedObject groupedObject = characterManager.groupedObjects[eventColliderInfo.relatedGroupedObjectIndex];

                        if (characterManager.currentSelectedObjects.Contains(groupedObject))
                        {
                            canvasVisibility[eventColliderInfo.canvas] = true;
                            Debug.Log($"現在地はイベントコライダー {eventColliderInfo.targetIndex} 上にあり、関連付けられたGroupedObjectがアクティブです。");
                        }
                        else
                        {
                            Debug.Log("関連付けられたGroupedObjectがアクティブでないため、canvasは表示されません。");
                        }
                    }
                    else
                    {
                        canvasVisibility[eventColliderInfo.canvas] = true;
                        Debug.Log($"現在地はイベントコライダー {eventColliderInfo.targetIndex} 上にあります。");
                    }
                }
                else
                {
                    canvasVisibility[eventColliderInfo.canvas] = true;
                    Debug.Log($"現在地はイベントコライダー {eventColliderInfo.targetIndex} 上にあります。");
                }
            }
        }

        // 特殊コライダーのチェックとキャンバスの更新
        foreach (var specialColliderInfo in specialColliderInfos)
        {
            if (specialColliderInfo.canvas == null) continue;
            if (!canvasVisibility.ContainsKey(specialColliderInfo.canvas))
            {
                canvasVisibility[specialColliderInfo.canvas] = false;
            }

            if (IsPointInsideMeshCollider(specialColliderInfo.collider, transform.position))
            {
                canvasVisibility[specialColliderInfo.canvas] = true;
                Debug.Log($"現在地は特殊コライダー上にあります。");
            }
        }

        // すべてのキャンバスを適切に設定
        foreach (var kvp in canvasVisibility)
        {
            kvp.Key.SetActive(kvp.Value);
        }
    }

    void UpdateRoomBasedOnGroundPlaneIndex()
    {
        // On failure nothing changes, including previousGroundPlaneIndex, so Update's change check
        // calls this again on later frames.
        if (!IsValidIndex(meshGenerators, groundPlaneIndex))
        {
            Debug.LogError("groundPlaneIndexが無効です。meshGeneratorsリストを確認してください。");
            return;
        }
        if (!IsValidIndex(startPositions, groundPlaneIndex))
        {
            Debug.LogError("groundPlaneIndexが無効です。startPositionsリストを確認してください。");
            return;
        }
        if (!IsValidIndex(roomObjects, groundPlaneIndex))
        {
            Debug.LogError("groundPlaneIndexが無効です。roomObjectsリストを確認してください。");
            return;
        }

        // 現在の部屋以外を非表示にする
        foreach (var roomObject in roomObjects)
        {
            // Hiding all rooms first leaves exactly one room active.
            roomObject.SetActive(false);
        }

        // 現在の部屋を表示する
        roomObjects[groundPlaneIndex].SetActive(true);

        // 現在の groundPlaneIndex に基づいて、対応する生成器を取得
        var generator = meshGenerators[groundPlaneIndex];

        // If this is still null, the room has already been switched but the player and the
        // no-entry list stay as they were.
        movementBoundaryCollider = generator.firstMeshCollider;

        // mesh collider が null の場合は処理を中止
        if (movementBoundaryCollider == null)
        {
            Debug.LogError("メッシュコライダーが生成されていません。groundPlaneIndex: " + groundPlaneIndex);
            return;
        }

        // 侵入禁止範囲の更新
        noEntryColliders.Clear();
        if (generator.secondMeshCollider != null)
        {
            noEntryColliders.Add(generator.secondMeshCollider);
        }

        // プレイヤーの位置を対応するスタート位置に設定
        transform.position = startPositions[groundPlaneIndex].position;

        // 前回のgroundPlaneIndexを更新
        previousGroundPlaneIndex = groundPlaneIndex;

        LogInitialInfo();
    }

    void LogInitialInfo()
    {
        Debug.Log($"groundPlaneIndexが変更されました: {groundPlaneIndex}");
        Debug.Log($"メッシュコライダーの位置: {movementBoundaryCollider.transform.position}");
        Debug.Log($"スタート位置: {startPositions[groundPlaneIndex].position}");
        Debug.Log($"プレイヤーの現在位置: {transform.position}");
    }

    bool IsPointInsideMeshCollider(MeshCollider meshCollider, Vector3 point)
    {
        // A point counts as inside when a downward ray from 1000 units above it hits this
        // collider, so only the XZ footprint matters. For example, (3, 0, 4) is inside a flat
        // boundary whose outline covers x=3, z=4, even if the mesh sits above or below it.
        // Collider.Raycast tests this collider alone.
        Ray ray = new Ray(point + Vector3.up * 1000, Vector3.down);
        RaycastHit hit;

        if (meshCollider.Raycast(ray, out hit, Mathf.Infinity))
        {
            return true;
        }
        return false;
    }

    bool IsPointInsideNoEntryZone(Vector3 point)
    {
        // With an empty list, no point is blocked.
        foreach (var noEntryCollider in noEntryColliders)
        {
            if (IsPointInsideMeshCollider(noEntryCollider, point))
            {
                Debug.LogWarning($"侵入禁止範囲内のメッシュコライダーに接触しました。位置: {point}");
                return true;
            }
        }
        return false;
    }

    void UpdateCameraPositionSmooth()
    {
        Vector3 targetPosition = transform.position;
        // Update calls this only while eventFlag is true, so in practice the event values are
        // used.
        float currentCameraHeight = cameraControl.eventFlag ? eventCameraHeight : cameraHeight;
        float currentCameraVerticalAngle = cameraControl.eventFlag ? eventCameraVerticalAngle : cameraVerticalAngle;
        float currentLookAtHeightOffset = cameraControl.eventFlag ? eventLookAtHeightOffset : lookAtHeightOffset;

        if (railAxis == Vector3.right) // X軸方向のレールを仮定
        {
            // On the X rail, the camera follows the player's x plus the offset, at a fixed height
            // and fixed z. A player at (4, 0, 2) with offset (1, 0, -10) and height 5 gives the
            // target (5, 5, -10).
            targetPosition.x += cameraOffset.x;
            targetPosition.y = currentCameraHeight; // カメラの高さ
            targetPosition.z = cameraOffset.z;
        }
        else if (railAxis == Vector3.up) // Y軸方向のレールを仮定
        {
            targetPosition.x = cameraOffset.x;
            targetPosition.y += currentCameraHeight; // カメラの高さ
            targetPosition.z = cameraOffset.z;
        }
        else if (railAxis == Vector3.forward) // Z軸方向のレールを仮定
        {
            targetPosition.x = cameraOffset.x;
            targetPosition.y = currentCameraHeight; // カメラの高さ
            targetPosition.z += cameraOffset.z;
        }

        // スムーズに位置を更新
        mainCamera.transform.position = Vector3.SmoothDamp(mainCamera.transform.position, targetPosition, ref cameraVelocity, cameraSmoothTime);

        Quaternion targetRotation = Quaternion.Euler(currentCameraVerticalAngle, mainCamera.transform.eulerAngles.y, 0f);
        mainCamera.transform.rotation = targetRotation;

        // The final orientation comes from LookAt, aimed at a point this offset above the player's
        // pivot.
        Vector3 lookAtPosition = transform.position + Vector3.up * currentLookAtHeightOffset;
        mainCamera.transform.LookAt(lookAtPosition);
    }

    void SetCameraPositionInstant()
    {
        Vector3 targetPosition = transform.position;
        float currentCameraHeight = cameraControl.eventFlag ? eventCameraHeight : cameraHeight;
        float currentCameraVerticalAngle = cameraControl.eventFlag ? eventCameraVerticalAngle : cameraVerticalAngle;
        float currentLookAtHeightOffset = cameraControl.eventFlag ? eventLookAtHeightOffset : lookAtHeightOffset;

        if (railAxis == Vector3.right) // X軸方向のレールを仮定
        {
            targetPosition.x += cameraOffset.x;
            targetPosition.y = currentCameraHeight; // カメラの高さ
            targetPosition.z = cameraOffset.z;
        }
        else if (railAxis == Vector3.up) // Y軸方向のレールを仮定
        {
            targetPosition.x = cameraOffset.x;
            targetPosition.y += currentCameraHeight; // カメラの高さ
            targetPosition.z = cameraOffset.z;
        }
        else if (railAxis == Vector3.forward) // Z軸方向のレールを仮定
        {
            targetPosition.x = cameraOffset.x;
            targetPosition.y = currentCameraHeight; // カメラの高さ
            targetPosition.z += cameraOffset.z;
        }

        // Same target as the smooth version but assigned directly. cameraVelocity is left as it
        // was.
        mainCamera.transform.position = targetPosition;

        Quaternion targetRotation = Quaternion.Euler(currentCameraVerticalAngle, mainCamera.transform.eulerAngles.y, 0f);
        mainCamera.transform.rotation = targetRotation;

        Vector3 lookAtPosition = transform.position + Vector3.up * currentLookAtHeightOffset;
        mainCamera.transform.LookAt(lookAtPosition);
    }

    // 汎用的なnullチェック関数
    bool IsValidIndex<T>(List<T> list, int index)
    {
        return list != null && index >= 0 && index < list.Count && list[index] != null;
    }

    // 入り口やイベント終了時にgroundPlaneIndexを戻すためのパブリックメソッド
    public void RestoreToSavedGroundPlaneIndex()
    {
        // Only the index is restored here. Update's change check then applies it: with eventFlag
        // set, through the fade path, which also restores the saved position; otherwise through an
        // instant switch to the start position.
        if (hasSavedPosition)
        {
            groundPlaneIndex = savedGroundPlaneIndex;
            // UpdatePlayerPosition() を呼び出さない
            Debug.Log("記憶されたgroundPlaneIndexとプレイヤー位置に復帰しました。");
        }
        else
        {
            Debug.LogWarning("復帰する位置が記憶されていません。");
        }
    }
}
