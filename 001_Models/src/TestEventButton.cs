/*
 * Runs a minimal hex-tile event that shows a button while the event runs and reports its type,
 * Extra by default, to an EventTypeReceiver if one exists. Clicking ends the event on the tile and
 * on the player controller. The click listener is added once in Start, so Start must run before
 * any click.
 */
using HexEditor;
using UnityEngine;
using UnityEngine.UI;

public class TestEventButton : MonoBehaviour, IHexTileEvent
{
    public Button eventButton;
    [SerializeField] private Sprite _eventSprite;
    private PlayerController playerController;
    private HexTile currentTile;
    public MapEventType eventType = MapEventType.Extra;

    private EventTypeReceiver eventTypeReceiver;

    /// <summary>
    /// A null text means this event supplies no label.
    /// </summary>
    public string EventText => null;
    public Sprite eventSprite { get { return _eventSprite; } }

    private void Start()
    {
        playerController = FindObjectOfType<PlayerController>();
        eventTypeReceiver = FindObjectOfType<EventTypeReceiver>();
        if (eventButton == null)
        {
            Debug.LogError("Event button is not assigned.");
            // Returning here leaves the button without a click listener.
            return;
        }

        eventButton.gameObject.SetActive(false);
        eventButton.onClick.AddListener(OnButtonClicked);
    }

    public void OnEventStart(HexTile tile)
    {
        // Stored so the click handler can end the event on this tile.
        currentTile = tile;
        Debug.Log("Event started on tile: " + tile.TileCoordinates);
        eventButton.gameObject.SetActive(true);
        eventTypeReceiver?.ReceiveEventType(eventType);
    }

    public void OnEventEnd(HexTile tile)
    {
        Debug.Log("Event ended on tile: " + tile.TileCoordinates);
        eventButton.gameObject.SetActive(false);
        eventTypeReceiver?.EndEvent();
    }

    private void OnButtonClicked()
    {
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
