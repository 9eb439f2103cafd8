/*
 * Runs a hex-tile treasure event. While the tile event runs, it shows a button, a label and the
 * scrolling title list for diff, and it hides them when the event ends. The label shows the time
 * limit of the treasure entry in actorData whose id matches diff. Clicking the button starts a
 * screen fade, passes diff to the DifficultySelector, and ends the event on both the tile and the
 * player controller. Start must run first to find the PlayerController and EventTypeReceiver and
 * to hide the panel and label.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using HexEditor;
using TMPro; // TextMeshProを使用するための名前空間
using Enums;

public class TreasureEvent : MonoBehaviour, IHexTileEvent
{
    public Button eventButton;
    public DifficultySelector difficultySelector;
    [SerializeField] private Sprite _eventSprite;
    /// <summary>
    /// Selects both the scrolled title list and the treasure entry whose time limit is shown.
    /// </summary>
    public Enums.DifficultyLevel diff;
    public MapEventType eventType = MapEventType.Treasure;

    private PlayerController playerController;
    private HexTile currentTile;

    public FadeInOut fadePanel;

    public GameObject scrollPanel; // スクロールビューのパネル
    public ScrollViewHandler scrollViewHandler; // スクロールビューのハンドラ

    /// <summary>
    /// Must be assigned before OnEventStart, which searches its treasures list.
    /// </summary>
    public ActorData actorData; // ScriptableObjectの参照

    public TextMeshProUGUI difficultyText; // TextMeshProを使用

    private EventTypeReceiver eventTypeReceiver; // EventTypeReceiverの参照

    /// <summary>
    /// A null text means this event supplies no label text.
    /// </summary>
    public string EventText => null;
    public Sprite eventSprite { get { return _eventSprite; } }

    private void Start()
    {
        playerController = FindObjectOfType<PlayerController>();
        eventTypeReceiver = FindObjectOfType<EventTypeReceiver>(); // EventTypeReceiverの参照を取得

        if (fadePanel == null)
        {
            Debug.LogError("Fade panel is not assigned.");
        }

        if (scrollPanel != null)
        {
            scrollPanel.SetActive(false); // 初期状態で非表示にする
        }

        if (scrollViewHandler == null)
        {
            Debug.LogError("ScrollViewHandler is not assigned.");
        }

        if (difficultyText == null)
        {
            Debug.LogError("DifficultyText is not assigned.");
        }

        if (difficultyText != null)
        {
            difficultyText.gameObject.SetActive(false); // 初期状態で非表示にする
        }
    }

    public void OnEventStart(HexTile tile)
    {
        AudioManager.Instance.PlaySFX("カード");
        if (eventButton == null)
        {
            Debug.LogError("Event button is not assigned.");
        }
        else
        {
            eventButton.gameObject.SetActive(false);
            eventButton.onClick.RemoveListener(OnButtonClicked);
            // Removing before adding keeps a single listener across repeated event starts, so one
            // click runs OnButtonClicked once.
            eventButton.onClick.AddListener(OnButtonClicked);
        }
        currentTile = tile;
        eventButton.gameObject.SetActive(true);
        difficultyText.gameObject.SetActive(true); // 難易度テキストを表示
        eventTypeReceiver?.ReceiveEventType(eventType); // イベントタイプを受信

        if (scrollPanel != null)
        {
            scrollPanel.SetActive(true); // スクロールビューのパネルを表示
        }

        if (scrollViewHandler != null)
        {
            // Titles are loaded before scrolling starts, so the scroll loop measures the new
            // content height.
            scrollViewHandler.LoadTitles(diff); // 難易度に応じたタイトルをロード
            scrollViewHandler.StartScrolling(); // スクロールを開始
        }

        // 制限時間の表示
        var treasureData = actorData.treasures.Find(t => t.id == diff);
        if (treasureData != null)
        {
            // For example, a timelimit of 30 shows "制限時間：30秒".
            difficultyText.text = $"制限時間：{treasureData.timelimit}秒";
        }
        else
        {
            difficultyText.text = "制限時間：N/A"; // データが見つからない場合のデフォルトテキスト
            Debug.LogWarning($"TreasureData not found for DifficultyLevel: {diff}");
        }
    }

    public void OnEventEnd(HexTile tile)
    {
        // The same sound effect plays at the start and at the end of this event.
        AudioManager.Instance.PlaySFX("カード");
        eventButton.gameObject.SetActive(false);
        difficultyText.gameObject.SetActive(false); // 難易度テキストを非表示
        eventTypeReceiver?.EndEvent(); // イベントを終了

        if (scrollPanel != null)
        {
            scrollPanel.SetActive(false); // スクロールビューのパネルを非表示
        }

        if (scrollViewHandler != null)
        {
            scrollViewHandler.ResetScrolling(); // スクロールをリセット
        }
    }

    private void OnButtonClicked()
    {
        if (fadePanel != null)
        {
            fadePanel.Fade(true, 1f); 
            Debug.Log("フェード開始");
        }
        // Order on click: the fade starts, the difficulty is handed over, then the tile event and
        // the player's event are ended.
        difficultySelector.SelectDifficulty(diff);
        if (currentTile != null)
        {
            currentTile.EndEvent();
        }
        if (playerController != null)
        {
            playerController.EndEvent();
        }
    }
}
