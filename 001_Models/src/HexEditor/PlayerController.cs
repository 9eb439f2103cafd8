/*
 * Drives the player on a hex-tile board from mouse and keyboard input each frame. Hovering
 * highlights a tile and previews the path. Releasing a click that was not a drag finds a path
 * through TileMover, draws it with PathVisualizer and starts the move. TileMover's playerState
 * acts as a shared state machine: Arrived fires the tile's event and enters EventWait, and
 * eventWaitFlag holds the player there until HandUI phases, the toggle button, the ESC panel or
 * EndEvent clear it. Moving-to-Idle steps save progress through HexTileManager. Update uses
 * tileMover and pathVisualizer directly, so Start must have found them.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;

namespace HexEditor
{
    /// <summary>
    /// プレイヤーの操作を管理するクラス。移動やイベント、UIとの連携などを処理する。
    /// </summary>
    public class PlayerController : MonoBehaviour
    {
        // プレイヤーの移動を管理する TileMover コンポーネント。
        private TileMover tileMover;
        // 六角形タイルを管理する HexTileManager コンポーネント。
        private HexTileManager hexTileManager;
        // 最後にハイライトされた六角形タイル。
        private HexTile previousHighlightedTile;
        // パスを視覚化する PathVisualizer コンポーネント。
        private PathVisualizer pathVisualizer;
        /// <summary>
        /// Assigned in the Inspector, not looked up. Start stops if it is missing, and Update
        /// ignores input while its tutorial is active.
        /// </summary>
        public TutorialView tutorialView; // TutorialView の参照

        // プレイヤー用カメラ
        public Camera mainCamera;
        // イベント中にプレイヤー操作を停止するフラグ。
        public bool eventWaitFlag;

        // ハイライトオブジェクトのプレイヤー動作停止フェーズで使用するか
        public bool highlightTilesDuringEventWait = true;

        public Button toggleEventWaitButton; // ボタンを参照する

        public HandUI handUI; // HandUI コンポーネントへの参照

        /// <summary>
        /// Set when a tile event starts and cleared only by EndEvent or WaitForUseCardPhase; while
        /// it is set, Escape cannot toggle the ESC panel.
        /// </summary>
        public bool isEventActive;

        public ScrollViewHandler scrollViewHandler; // ScrollViewHandler への参照

        public GameObject escPanel; // ESC パネルへの参照
        public GameObject checkPanel; // Cehck パネルへの参照
        /// <summary>
        /// The state as it stood at the end of the previous Update; comparing it with the current
        /// state detects the Moving-to-Idle step that triggers a save.
        /// </summary>
        private PlayerState previousState;
        /// <summary>
        /// Screen position where the current left-button press began, used for the 5-pixel drag
        /// test.
        /// </summary>
        private Vector2 lastMousePosition;
        /// <summary>
        /// True once the pointer has moved past the threshold during a press. A release while
        /// dragging is consumed instead of starting a move, and hover updates freeze while it is
        /// set.
        /// </summary>
        private bool isDragging;
        private CutInView cutInView;

        /// <summary>
        /// ゲームオブジェクトがアクティブになった時に呼び出されるメソッド。
        /// </summary>
        void Start()
        {
            tileMover = GetComponent<TileMover>();
            // PathVisualizer, HexTileManager and CutInView are found anywhere in the scene;
            // TileMover must sit on this same GameObject.
            pathVisualizer = FindObjectOfType<PathVisualizer>();
            hexTileManager = FindObjectOfType<HexTileManager>();
            cutInView = FindObjectOfType<CutInView>(); // CutInView の参照を取得する

            // Each missing dependency logs and returns, which also skips the button and HandUI
            // subscriptions and InitializeStartTile.
            if (tileMover == null)
            {
                Debug.LogError("TileMover component not found.");
                return;
            }

            if (pathVisualizer == null)
            {
                Debug.LogError("PathVisualizer component not found.");
                return;
            }

            if (hexTileManager == null)
            {
                Debug.LogError("HexTileManager component not found.");
                return;
            }

            if (cutInView == null)
            {
                Debug.LogError("CutInView component not found.");
                return;
            }

            if (tutorialView == null)
            {
                Debug.LogError("TutorialView component not found.");
                return;
            }

            if (toggleEventWaitButton != null)
            {
                // Lets a UI button flip eventWaitFlag by hand.
                toggleEventWaitButton.onClick.AddListener(ToggleEventWaitFlag);
            }
            else
            {
                Debug.LogError("ToggleEventWaitButton is not assigned.");
            }

            if (handUI != null)
            {
                // From here on, every HandUI phase change rewrites eventWaitFlag.
                handUI.OnPhaseChanged += HandlePhaseChanged;
            }
            else
            {
                Debug.LogError("HandUI is not assigned.");
            }

            // Runs after the checks above, since it reads hexTileManager and calls tileMover.
            InitializeStartTile();

            // ESC パネルの初期状態を設定する
            if (escPanel != null)
            {
                escPanel.SetActive(false);
            }
            else
            {
                Debug.LogError("ESC Panel is not assigned.");
            }
        }

        /// <summary>
        /// 毎フレーム呼び出されるメソッド。プレイヤーの入力処理、状態管理を行う。
        /// </summary>
        void Update()
        {
            // This return skips the whole frame, including state transitions, progress saves and
            // the Escape key, not only click handling.
            if ((cutInView != null && cutInView.IsAnimating) || (tutorialView != null && tutorialView.IsTutorialActive()))
                return; // カットイン中またはチュートリアル中はマウス入力を無視する

            HandleMouseHover();

            // The press origin is recorded in every state, so the drag test always measures from
            // the current press.
            if (Input.GetMouseButtonDown(0))
            {
                lastMousePosition = Input.mousePosition;
                isDragging = false;
            }

            if (Input.GetMouseButton(0))
            {
                // Example: a press at (100, 100) with the pointer now at (104, 103) is 5 pixels
                // away and still counts as a click. At (106, 100) it becomes a drag and stays one
                // until the next press.
                if (Vector2.Distance(Input.mousePosition, lastMousePosition) > 5f) // ドラッグのしきい値を設定
                {
                    isDragging = true;
                }
            }

            // Clicks are accepted only in Idle, so input during Moving or EventWait is ignored.
            // The returns in this block leave Update early, so the later state checks wait for the
            // next frame.
            if (tileMover.playerState == PlayerState.Idle && Input.GetMouseButtonUp(0))
            {
                if (isDragging)
                {
                    isDragging = false;
                    return;
                }

                if (cutInView != null && cutInView.IsAnimating) // カットインのアニメーションが再生中かチェック
                    return;

                if (EventSystem.current.IsPointerOverGameObject()) // カーソルがUIの上にある場合は何もしない
                    return;

                RaycastHit hit;
                // マウスの位置からカメラを通してレイを飛ばす呪文
                if (Physics.Raycast(mainCamera.ScreenPointToRay(Input.mousePosition), out hit))
                {
                    HexTile targetTile = hit.collider.GetComponent<HexTile>();
                    if (targetTile != null && targetTile.isNotPassable == false)
                    {
                        Vector3Int targetCoordinates = targetTile.TileCoordinates;
                        // FindPath works in tile coordinates. Each step becomes the world position
                        // of that tile's top surface, half the mesh bounds height above its
                        // centre. A step with no matching tile stays at Vector3.zero.
                        List<Vector3Int> path = tileMover.FindPath(tileMover.CurrentTileCoordinates, targetCoordinates);

                        if (path != null)
                        {
                            Vector3[] pathArray = new Vector3[path.Count];
                            for (int i = 0; i < path.Count; i++)
                            {
                                HexTile tile = FindTileAtCoordinates(path[i].x, path[i].z);
                                if (tile != null)
                                {
                                    pathArray[i] = tile.transform.position + new Vector3(0, tile.GetComponent<MeshRenderer>().bounds.size.y / 2, 0);
                                }
                            }
                            pathVisualizer.DrawPath(pathArray, tileMover.jumpHeight); // パスを描画
                        }

                        // The move starts and the target marker is placed whether or not a path
                        // was found to draw.
                        tileMover.MoveToTile(targetCoordinates);
                        pathVisualizer.ShowTargetEffect(targetTile.transform.position);
                    }
                }
            }

            // The marker and line are removed and the state returns to Idle before the tile's
            // event is considered.
            if (tileMover.playerState == PlayerState.Arrived)
            {
                pathVisualizer.HideTargetEffect();
                pathVisualizer.ClearPath();
                tileMover.playerState = PlayerState.Idle;
                Debug.Log($"Player State: {tileMover.playerState}");

                // 到達したタイルのイベントを実行する
                HexTile currentTile = tileMover.GetCurrentTile();
                // An event fires only for a tile that has an event object and has not completed
                // it; otherwise the player stays Idle.
                if (currentTile != null && currentTile.isEventCompleted == false && currentTile.eventObject != null)
                {
                    currentTile.TriggerEvent(); // イベントを実行
                    // Switching straight to EventWait means the Moving-to-Idle save below does not
                    // fire for this arrival, so progress is saved here instead.
                    tileMover.playerState = PlayerState.EventWait; // EventWaitに変更
                    eventWaitFlag = true; // イベント待機フラグを立てる
                    isEventActive = true; // イベント開始フラグを立てる
                    Debug.Log($"Player State: {tileMover.playerState}");

                    // プレイヤーがイベントを起動した際にも進行状況を保存する
                    hexTileManager.SaveProgress(currentTile.TileCoordinates);
                }
            }

            // Together with the next check, this makes eventWaitFlag the switch between Idle and
            // EventWait. A set flag holds an idle player in EventWait, and clearing it from any
            // source releases the player.
            if (tileMover.playerState == PlayerState.Idle && eventWaitFlag == true)
            {
                tileMover.playerState = PlayerState.EventWait; // プレイヤーの状態更新
                Debug.Log($"Player State: {tileMover.playerState}");
            }

            if (tileMover.playerState == PlayerState.EventWait && eventWaitFlag == false)
            {
                tileMover.playerState = PlayerState.Idle; // プレイヤーの状態更新
                Debug.Log($"Player State: {tileMover.playerState}");
            }

            // プレイヤーが移動状態からアイドル状態に移行する際に位置情報を保存
            if (previousState == PlayerState.Moving && tileMover.playerState == PlayerState.Idle)
            {
                // Fires only when the state was Moving at the end of the previous frame and is
                // Idle now; an arrival that starts an event is in EventWait and is not saved here.
                HexTile currentTile = tileMover.GetCurrentTile();
                if (currentTile != null)
                {
                    Vector3Int currentCoordinates = currentTile.TileCoordinates;
                    Debug.Log($"Player reached tile at: {currentCoordinates}");

                    // プレイヤーが特定のタイルに到達した際に進行状況を保存
                    hexTileManager.SaveProgress(currentCoordinates);
                }
            }

            // Recorded after every transition of this frame, so the next frame compares against
            // the final state.
            previousState = tileMover.playerState;

            // Escキーの入力を受け取る
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // ToggleEscPanel does nothing while a tile event is active.
                ToggleEscPanel();
            }
        }

        /// <summary>
        /// HandUI フェーズが変更されたときに呼び出される処理。
        /// </summary>
        private void HandlePhaseChanged(HandUI.Phase newPhase)
        {
            // フェーズが MultiCardAcquisition に変更された場合はイベント停止フラグを有効に、それ以外は無効にする処理。
            if (newPhase == HandUI.Phase.MultiCardAcquisition || newPhase == HandUI.Phase.ListCard)
            {
                // Any phase other than the two card phases clears the flag, including a flag set
                // by the ESC panel or the toggle button.
                eventWaitFlag = true;
            }
            else
            {
                eventWaitFlag = false;
            }
        }

        /// <summary>
        /// Saved progress is used only when it lists at least one tile; otherwise the map's initial
        /// tile is the start.
        /// </summary>
        private void InitializeStartTile()
        {
            Vector3Int startCoordinates;

            if (hexTileManager.progressData != null && hexTileManager.progressData.hexTileDataList.Count > 0)
            {
                // 現在のタイル座標を使用して開始位置を設定
                startCoordinates = hexTileManager.progressData.currentTileCoordinates;
            }
            else
            {
                // 初期タイル座標を使用して開始位置を設定
                startCoordinates = hexTileManager.mapData.initialTileCoordinates;
            }

            HexTile startTile = FindTileAtCoordinates(startCoordinates.x, startCoordinates.z);
            if (startTile != null)
            {
                // Places the player on the tile's top surface and gives TileMover the same
                // coordinates, so later path searches start from here.
                transform.position = startTile.transform.position + new Vector3(0, startTile.GetComponent<MeshRenderer>().bounds.size.y / 2, 0);
                tileMover.SetCurrentTileCoordinates(startCoordinates);
            }
            else
            {
                // The player stays where it is and TileMover's current coordinates are left
                // unchanged.
                Debug.LogError("Start tile not found.");
            }
        }

        /// <summary>
        /// マウスカーソルが六角形タイルにホバーするたびにハイライトを行うメソッド。
        /// </summary>
        private void HandleMouseHover()
        {
            if (mainCamera == null)
            {
                Debug.LogError("Main camera not assigned.");
                return;
            }

            // Here and in the branches below, highlight and preview are cleared only while Idle,
            // so during Moving or EventWait the last highlighted tile stays lit.
            if (EventSystem.current.IsPointerOverGameObject()) // カーソルがUIの上にある場合は何もしない
            {
                // ハイライトをクリア
                if (previousHighlightedTile != null && tileMover.playerState == PlayerState.Idle)
                {
                    previousHighlightedTile.highlight = false;
                    previousHighlightedTile.UpdateMesh();
                    previousHighlightedTile = null;
                    pathVisualizer.ClearPath();
                }
                return;
            }

            if (cutInView != null && cutInView.IsAnimating) // カットインのアニメーションが再生中かチェック
            {
                // ハイライトをクリア
                if (previousHighlightedTile != null && tileMover.playerState == PlayerState.Idle)
                {
                    previousHighlightedTile.highlight = false;
                    previousHighlightedTile.UpdateMesh();
                    previousHighlightedTile = null;
                    pathVisualizer.ClearPath();
                }
                return;
            }

            // While dragging, the current highlight and path are left as they are.
            if (isDragging)
                return;

            // マウスの位置からカメラを通してレイを飛ばす呪文
            RaycastHit hit;
            if (Physics.Raycast(mainCamera.ScreenPointToRay(Input.mousePosition), out hit))
            {
                HexTile hoveredTile = hit.collider.GetComponent<HexTile>();
                if (hoveredTile != null)
                {
                    // 以前にハイライトされていたタイルを元に戻す
                    if (previousHighlightedTile != null && previousHighlightedTile != hoveredTile)
                    {
                        previousHighlightedTile.highlight = false;
                        previousHighlightedTile.UpdateMesh();
                    }

                    // イベントで止まっているときはHighlightを表示しない
                    // かつ、クライアントの設定でeventwaitのときのタイルのハイライトが
                    // 表示するか非表示を切り替える
                    if (tileMover.playerState != PlayerState.EventWait || highlightTilesDuringEventWait == true)
                    {
                        hoveredTile.highlight = true;
                        hoveredTile.UpdateMesh();
                    }

                    // Remembered even when the highlight was suppressed, so the next hover change
                    // still resets it.
                    previousHighlightedTile = hoveredTile;

                    // プレイヤーが待機中の場合、移動先のパスを表示
                    if (tileMover.playerState == PlayerState.Idle && hoveredTile.isNotPassable == false)
                    {
                        // Runs a full path search and redraws the line on every frame the pointer
                        // rests on a passable tile while the player is Idle.
                        List<Vector3Int> path = tileMover.FindPath(tileMover.CurrentTileCoordinates, hoveredTile.TileCoordinates);
                        if (path != null)
                        {
                            Vector3[] pathArray = new Vector3[path.Count];
                            for (int i = 0; i < path.Count; i++)
                            {
                                HexTile tile = FindTileAtCoordinates(path[i].x, path[i].z);
                                if (tile != null)
                                {
                                    pathArray[i] = tile.transform.position + new Vector3(0, tile.GetComponent<MeshRenderer>().bounds.size.y / 2, 0);
                                }
                            }
                            pathVisualizer.DrawPath(pathArray, tileMover.jumpHeight); // パスを描画
                        }
                    }
                    else if (tileMover.playerState != PlayerState.Moving)
                    {
                        // A blocked tile or EventWait clears the preview; during Moving the drawn
                        // route is kept.
                        pathVisualizer.ClearPath();
                    }
                }
                else
                {
                    // ホバー対象のタイルが無い場合、前回ハイライトしていたタイルを元に戻す
                    if (previousHighlightedTile != null && tileMover.playerState == PlayerState.Idle)
                    {
                        previousHighlightedTile.highlight = false;
                        previousHighlightedTile.UpdateMesh();
                        previousHighlightedTile = null;
                        pathVisualizer.ClearPath();
                    }
                }
            }
            else
            {
                // The pointer hits nothing: same Idle-only reset as above.
                if (previousHighlightedTile != null && tileMover.playerState == PlayerState.Idle)
                {
                    previousHighlightedTile.highlight = false;
                    previousHighlightedTile.UpdateMesh();
                    previousHighlightedTile = null;
                    pathVisualizer.ClearPath();
                }
            }
        }

        private HexTile FindTileAtCoordinates(int x, int z)
        {
            // Scans every HexTile in the scene on each call and matches x and z only, ignoring y.
            // The first match wins, and null means no tile. Path conversion calls this once per
            // step.
            HexTile[] hexTiles = FindObjectsOfType<HexTile>();
            foreach (HexTile tile in hexTiles)
            {
                if (tile.TileCoordinates.x == x && tile.TileCoordinates.z == z)
                {
                    return tile;
                }
            }
            return null;
        }

        /// <summary>
        /// イベント待機フラグをトグルするメソッド。ボタンがクリックされた時に呼ばれる。
        /// </summary>
        private void ToggleEventWaitFlag()
        {
            // Flips the same flag that HandUI phases and the ESC panel write, so the last writer
            // decides whether the player is held.
            eventWaitFlag = !eventWaitFlag;
            Debug.Log($"EventWaitFlag toggled: {eventWaitFlag}");
        }

        /// <summary>
        /// ESC パネルの表示/非表示を切り替えるメソッド
        /// </summary>
        private void ToggleEscPanel()
        {
            // Refused while a tile event is active, so closing the panel cannot release an event's
            // hold on the player.
            if (escPanel != null && !isEventActive)
            {
                escPanel.SetActive(!escPanel.activeSelf);

                // ESC パネルが開いている間は移動を止める
                eventWaitFlag = escPanel.activeSelf;
                // Inventory items reload on both open and close; scrollViewHandler and checkPanel
                // must be assigned.
                scrollViewHandler.LoadInventoryItems();

                // Toggling the panel also hides the check panel.
                if(checkPanel.activeSelf)
                {
                    checkPanel.SetActive(false);
                }
            }
        }

        /// <summary>
        /// イベント終了時に呼び出されるメソッド
        /// </summary>
        public void EndEvent()
        {
            // Calls outside EventWait are ignored.
            if (tileMover.playerState == PlayerState.EventWait)
            {

                Debug.LogError(handUI.CurrentPhase);
                // During the card phases the release is deferred until HandUI leaves them;
                // otherwise the player is released at once.
                if ((handUI.CurrentPhase == HandUI.Phase.MultiCardAcquisition) || (handUI.CurrentPhase == HandUI.Phase.ListCard))
                {
                    StartCoroutine(WaitForUseCardPhase());
                }
                else
                {
                    tileMover.playerState = PlayerState.Idle;
                    eventWaitFlag = false; // イベント待機フラグを解除
                    isEventActive = false; // イベント終了
                    Debug.LogError($"Player State: {tileMover.playerState}フラグ{eventWaitFlag}イベントフラグ{isEventActive}フェーズ{handUI.CurrentPhase}");
                }
            }
        }

        /// <summary>
        /// MultiCardAcquisitionフェーズが終了するまで待機するコルーチン
        /// </summary>
        private System.Collections.IEnumerator WaitForUseCardPhase()
        {
            // Polls once per frame through yield return null; the player stays in EventWait with
            // both flags set until HandUI's phase leaves both card phases.
            while ((handUI.CurrentPhase == HandUI.Phase.MultiCardAcquisition) || (handUI.CurrentPhase == HandUI.Phase.ListCard))
            {
                yield return null;
            }

            // Same release as the immediate branch of EndEvent.
            tileMover.playerState = PlayerState.Idle;
            eventWaitFlag = false; // イベント待機フラグを解除
            isEventActive = false; // イベント終了

            Debug.LogError($"Player State: {tileMover.playerState}フラグ{eventWaitFlag}イベントフラグ{isEventActive}フェーズ{handUI.CurrentPhase}");
        }
    }
}
