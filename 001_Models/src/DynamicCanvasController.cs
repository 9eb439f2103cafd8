/*
 * Drives a confirmation popup for the buttons in initialButtons, plus an Escape-key menu toggle. A
 * click maps the button's list position to an action key and shows canvasObject, and
 * UpdateCanvasContent then fills the message and rebuilds confirmButton's listeners for that key.
 * Confirming runs the chosen action and then HideCanvasAndReset, while cancelling only hides the
 * popup. Most actions open a sliding panel through its CanvasToggleController and UIPanelSwitcher.
 * The map and room choices only close the menu and send a Fungus message, while the public ToMap,
 * ToRoom and ToGallery methods run the fade-then-load coroutine.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Fungus;
using System.Collections.Generic;

public class DynamicCanvasController : MonoBehaviour
{
    [Header("UI Elements")]
    public GameObject canvasObject; // アクションキャンバス全体
    public TMP_Text messageText; // メッセージ表示用のテキスト
    public Button confirmButton; // 確認ボタン
    public Button cancelButton; // キャンセルボタン
    /// <summary>
    /// Order matters: a button's index in this list picks its action, so the first button gives
    /// Action1 and the seventh gives Action7. Any later button falls to the default case.
    /// </summary>
    public List<Button> initialButtons; // 初期状態で使われるボタンのリスト

    public CanvasToggleController menuToggleController; // メニューのトグルコントローラー
    public CanvasToggleController recordToggleController; // スコアボードのトグルコントローラー
    public CanvasToggleController inventoryToggleController; // 所持品のトグルコントローラー
    public CanvasToggleController optionToggleController; // オプションのトグルコントローラー
    public CanvasToggleController shopToggleController; // ショップのトグルコントローラー

    /// <summary>
    /// May be left unset, in which case Escape always toggles the menu.
    /// </summary>
    public RoomPlayerMovement roomPlayerMovement; // プレイヤーの移動スクリプト (EventMovingフラグを参照)
    [SerializeField] private FadeInOut fadeInOut; // クロスフェード用スクリプト

    [SerializeField] private UIPanelSwitcher recordUIPanelSwitcher; // スコアボードのパネル切り替え
    [SerializeField] private UIPanelSwitcher inventoryUIPanelSwitcher; // 所持品のパネル切り替え
    [SerializeField] private UIPanelSwitcher optionUIPanelSwitcher; // オプションのパネル切り替え
    [SerializeField] private UIPanelSwitcher shopUIPanelSwitcher; // ショップのパネル切り替え

    // Fungus
    public Flowchart flowchart; // 会話開始用の Flowchart
    public bool isMap;


    /// <summary>
    /// Holds a key such as Action3 from a button click, or from
    /// ExecuteConditionalCanvasToggleAndAction, until UpdateCanvasContent reads it.
    /// HideCanvasAndReset clears it to null.
    /// </summary>
    private string currentAction; // 現在のアクションを記録する変数

    void Start()
    {
        // 初期状態ではCanvasを非表示に
        canvasObject.SetActive(false);

        // 初期状態のボタンにアクションを割り当てる
        foreach (var button in initialButtons)
        {
            // The lambda captures each iteration's own button, so the handler can look up that
            // button's position in the list.
            button.onClick.AddListener(() => OnInitialButtonPressed(button));
        }

        // キャンセルボタンのイベント
        cancelButton.onClick.AddListener(HideCanvasAndReset);
    }

    // 初期状態のボタンが押されたときの処理
    private void OnInitialButtonPressed(Button clickedButton)
    {
        // クリックされたボタンに応じて動的にアクションを設定
        int buttonIndex = initialButtons.IndexOf(clickedButton);
        // Example: the third list entry has index 2 and becomes Action3.
        currentAction = $"Action{buttonIndex + 1}";

        // Canvasを表示
        canvasObject.SetActive(true);
        UpdateCanvasContent();
    }

    void Update()
    {
        // Escキーが押された場合
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // roomPlayerMovementがnull、またはroomPlayerMovementが存在する場合にEventMovingを確認
            if (roomPlayerMovement == null || (roomPlayerMovement != null && !roomPlayerMovement.isEventMoving))
            {
                // menuToggleController.ToggleCanvas() を呼び出す
                menuToggleController.ToggleCanvas();

                // 他のキャンバスが開いている場合は閉じる
                if (recordToggleController.isCanvasVisible)
                {
                    // The menu is toggled first, then each side panel that is still visible is
                    // closed. Escape therefore leaves these four panels hidden whether the menu
                    // just opened or closed.
                    recordToggleController.ToggleCanvas();
                }
                if (inventoryToggleController.isCanvasVisible)
                {
                    inventoryToggleController.ToggleCanvas();
                }
                if (optionToggleController.isCanvasVisible)
                {
                    optionToggleController.ToggleCanvas();
                }
                if (shopToggleController.isCanvasVisible)
                {
                    shopToggleController.ToggleCanvas();
                }

                // DynamicCanvasController のキャンバスを非表示にする場合
                canvasObject.SetActive(false);
            }
        }
    }

    // 現在のアクションに応じてメッセージやボタンを更新する
    private void UpdateCanvasContent()
    {
        // The same confirm button is reused for every action, so clearing first keeps the previous
        // popup's action from also firing.
        confirmButton.onClick.RemoveAllListeners(); // 確認ボタンのリスナーを一旦リセット
        string sceneName = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

        switch (currentAction)
        {
            case "Action1":
                // Action1 depends on the scene. In Room it leads to the map message and in Open to
                // the room message. In any other scene the text is left as it was, and confirming
                // only hides the popup.
                if (sceneName == SceneNames.Room.ToString())
                {
                    messageText.text = "ワールドマップを\n開きます";
                    confirmButton.GetComponentInChildren<TMP_Text>().text = "確認"; // ボタンのテキストを「確認」に変更
                    confirmButton.onClick.AddListener(() => SendToMapMessage()); // アクションを追加
                }
                else
                {
                    if (sceneName == SceneNames.Open.ToString())
                    {
                        messageText.text = "自宅へ戻ります";
                        confirmButton.GetComponentInChildren<TMP_Text>().text = "確認"; // ボタンのテキストを「確認」に変更
                        confirmButton.onClick.AddListener(() => SendToRoomMessage()); // アクションを追加
                    }
                }
                break;

            case "Action2":
                messageText.text = "ショップを開きます";
                confirmButton.GetComponentInChildren<TMP_Text>().text = "確認"; // ボタンのテキストを「確認」に変更
                confirmButton.onClick.AddListener(() => OpenShop()); // アクションを追加
                break;

            case "Action3":
                messageText.text = "所持品を確認します";
                confirmButton.GetComponentInChildren<TMP_Text>().text = "確認"; // ボタンのテキストを「確認」に変更
                confirmButton.onClick.AddListener(() => OpenInventory()); // アクションを追加
                break;

            case "Action4":
                messageText.text = "ギャラリーを開きます";
                confirmButton.GetComponentInChildren<TMP_Text>().text = "確認"; // ボタンのテキストを「確認」に変更
                confirmButton.onClick.AddListener(() => OpenGallery()); // アクションを追加
                break;

            case "Action5":
                messageText.text = "スコアボードを\n開きます";
                confirmButton.GetComponentInChildren<TMP_Text>().text = "確認"; // ボタンのテキストを「確認」に変更
                confirmButton.onClick.AddListener(() => OpenScoreboard()); // アクションを追加
                break;

            case "Action6":
                messageText.text = "ゲームを終了し\nタイトルに戻ります";
                confirmButton.GetComponentInChildren<TMP_Text>().text = "確認"; // ボタンのテキストを「確認」に変更
                confirmButton.onClick.AddListener(() => SaveAndQuit()); // アクションを追加
                break;

            case "Action7":
                messageText.text = "オプションを開きます";
                confirmButton.GetComponentInChildren<TMP_Text>().text = "確認"; // ボタンのテキストを「確認」に変更
                confirmButton.onClick.AddListener(() => OpenOptions()); // アクションを追加
                break;

            default:
                messageText.text = "Default action.";
                confirmButton.GetComponentInChildren<TMP_Text>().text = "確認"; // デフォルトテキスト
                confirmButton.onClick.AddListener(() => PerformDefaultAction());
                break;
        }

        // 確認ボタンは常にCanvasを非表示にする処理を追加
        confirmButton.onClick.AddListener(HideCanvasAndReset);
    }

    // ボタンの操作有効化/無効化 (ユーザーの入力に基づいて呼び出し) - Fungus
    public void SetInitialButtonsInteractable(bool interactable)
    {
        // 初期ボタンの操作状態を切り替え
        foreach (Button button in initialButtons)
        {
            // Affects only the buttons in initialButtons; the confirm and cancel buttons keep
            // their state.
            button.interactable = interactable;
        }
    }


    // 各アクションに応じた処理
    private void SendToMapMessage()
    {
        // menuのcanvasを非表示にする
        menuToggleController.ToggleCanvas();

        // Only closes the menu and posts ToMap to the flowchart. This method starts no scene
        // change; ToMap is what starts the fade and load.
        flowchart.SendFungusMessage("ToMap");
    }

    public void ToMap()
    {
        // ゲームマップシーンへ移動
        StartCoroutine(SceneChangeCoroutine(SceneNames.Open));

        Debug.Log("Action 1 confirmed!");
    }

    private void SendToRoomMessage()
    {
        // menuのcanvasを非表示にする
        menuToggleController.ToggleCanvas();

        flowchart.SendFungusMessage("ToRoom");
    }

    public void ToRoom()
    {
        // 自宅シーンへ移動
        StartCoroutine(SceneChangeCoroutine(SceneNames.Room));

        Debug.Log("Action 8 confirmed!");
    }

    private void OpenShop()
    {
        // ショップを開く
        shopToggleController.ToggleCanvas();

        // ToggleCanvas flips the shop's state, so if the shop was already visible this closes it.
        // Index 0 is then passed to the shop's switcher either way.
        shopUIPanelSwitcher.ShowUIObject(0);

        Debug.Log("Action 2 confirmed!");
    }

    private void OpenInventory()
    {
        // 所持品を開く
        inventoryToggleController.ToggleCanvas();

        inventoryUIPanelSwitcher.ShowUIObject(0);

        Debug.Log("Action 3 confirmed!");
    }

    private void OpenGallery()
    {
        // menuのcanvasを非表示にする
        menuToggleController.ToggleCanvas();

        // ギャラリーシーンへ移動
        ToGallery();

        Debug.Log("Action 4 confirmed!");
    }

    public void ToGallery()
    {
        // ギャラリーシーンへ移動
        StartCoroutine(SceneChangeCoroutine(SceneNames.Gallery));

        Debug.Log("Action 1 confirmed!");
    }

    private void OpenScoreboard()
    {
        // スコアボードを開く
        recordToggleController.ToggleCanvas();

        recordUIPanelSwitcher.ShowUIObject(0);

        Debug.Log("Action 5 confirmed!");
    }

    private void SaveAndQuit()
    {
        // menuのcanvasを非表示にする
        menuToggleController.ToggleCanvas();

        // データをセーブしてゲームを終了する
        ScriptableObjectManager.Instance.SaveAllScriptableObjects(); // すべてのScriptableObjectを保存
        Application.Quit(); // ゲーム終了

        Debug.Log("Action 6 confirmed! Game saved and application quitting.");
    }

    private void OpenOptions()
    {
        // オプションを開く
        optionToggleController.ToggleCanvas();

        optionUIPanelSwitcher.ShowUIObject(0);

        Debug.Log("Action 7 confirmed!");
    }

    // デフォルトのアクション
    private void PerformDefaultAction()
    {
        // menuのcanvasを非表示にする
        menuToggleController.ToggleCanvas();
        Debug.Log("Default action confirmed!");
    }


    // Canvasを非表示にして状態をリセットする処理
    public void HideCanvasAndReset()
    {
        canvasObject.SetActive(false);   // Canvasを非表示にする
        currentAction = null;            // 現在のアクションをリセットする
    }

    // フェードアウトとシーン移行を実行するコルーチン
    private System.Collections.IEnumerator SceneChangeCoroutine(SceneNames s)
    {
        // フェードアウトを開始
        Debug.Log("フェード中");
        // Fade is called every frame with the same arguments until it returns true. This loop
        // treats true as the fade being finished, and only then loads the scene.
        while (!fadeInOut.Fade(true, 1f))
        {
            yield return null; // フェード完了まで待機
        }

        Debug.Log("フェード完了");

        // フェードアウト完了後にシーンを移動
        SceneLoader.LoadScene(s);
    }

    // isCanvasVisibleがfalseならCanvasToggleController.ToggleCanvasを呼び出し、Action1を表示する関数
    public void ExecuteConditionalCanvasToggleAndAction()
    {
        // isCanvasVisibleがfalseならToggleCanvasを呼び出す
        if (!menuToggleController.IsCanvasVisible())
        {
            // Only opens the menu if it is closed, so calling this while the menu is shown does
            // not close it.
            menuToggleController.ToggleCanvas();
        }

        // Action1を強制的に実行
        currentAction = "Action1";
        canvasObject.SetActive(true); // Canvasを表示
        UpdateCanvasContent();
    }
}
