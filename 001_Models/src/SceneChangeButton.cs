/*
 * Runs a hex-tile event that offers a difficulty choice. When the tile event starts, it shows a
 * button, a difficulty label and a scrolling list of titles for diff; when the event ends, it
 * hides them again. Pressing the button starts a screen fade, passes diff to the
 * DifficultySelector, and ends the event on both the tile and the player controller. Start has to
 * run first, because it finds the PlayerController and EventTypeReceiver in the scene and hides
 * the panel and label.
 */
using Enums;
using HexEditor;
using UnityEngine;
using UnityEngine.UI;
using TMPro; // TextMeshProを使用するための名前空間

public class SceneChangeButton : MonoBehaviour, IHexTileEvent
{
    public Button eventButton;
    public DifficultySelector difficultySelector;
    [SerializeField] private Sprite _eventSprite;
    public Sprite eventSprite { get { return _eventSprite; } }
    public DifficultyLevel diff;
    public MapEventType eventType;

    private PlayerController playerController;
    private HexTile currentTile;

    public FadeInOut fadePanel;

    public GameObject scrollPanel; // スクロールビューのパネル
    public ScrollViewHandler scrollViewHandler; // スクロールビューのハンドラ

    public TextMeshProUGUI difficultyText; // TextMeshProを使用

    private EventTypeReceiver eventTypeReceiver; // EventTypeReceiverの参照

    /// <summary>
    /// The enum's integer value as text; for example, a level whose value is 3 gives "3".
    /// </summary>
    public string EventText => ((int)diff).ToString();

    private void Start()
    {
        // Looked up once; if no controller is in the scene, the click handler skips its EndEvent
        // call.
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
            // Removing before adding keeps exactly one listener even when the event starts several
            // times, so one click runs OnButtonClicked once.
            eventButton.onClick.RemoveListener(OnButtonClicked);
            eventButton.onClick.AddListener(OnButtonClicked);
        }
        // Kept so that OnButtonClicked can end the event on the same tile.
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

        if (difficultyText != null)
        {
            difficultyText.text = "難度：" + ((int)diff).ToString();
        }
    }

    public void OnEventEnd(HexTile tile)
    {
        // currentTile is not cleared here, so it still refers to the last tile that started the
        // event.
        AudioManager.Instance.PlaySFX("突入");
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
