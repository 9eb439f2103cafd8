/*
 * Runs the card event on a map tile. Starting it shows a button and the shared event panel, and
 * clicking the button ends the tile's and the player's event. Ending the event hands a number of
 * cards to the hand UI, so the card count is chosen in OnEventEnd, not in the click handler.
 */
using UnityEngine;
using UnityEngine.UI;
using HexEditor;

public class MultiCardAcquisitionEvent : MonoBehaviour, IHexTileEvent
{
    public Button eventButton; 
    public int maxNumberOfCardsToAcquire = 3;
    public bool useRandomCardCount = true;
    [SerializeField] private Sprite _eventSprite;
    public Sprite eventSprite => _eventSprite;

    public string EventText => null;

    private PlayerController playerController; 
    private HandUI handUI; 
    private HexTile currentTile; 
    private EventTypeReceiver eventTypeReceiver;

    public MapEventType eventType = MapEventType.Card;

    private void Start()
    {
        playerController = FindObjectOfType<PlayerController>();
        handUI = FindObjectOfType<HandUI>();
        eventTypeReceiver = FindObjectOfType<EventTypeReceiver>();

        if (eventButton == null)
        {
            Debug.LogError("Event button is not assigned.");
        }
        else
        {
            eventButton.gameObject.SetActive(false); 
            eventButton.onClick.AddListener(OnButtonClicked);
        }

        if (handUI == null)
        {
            Debug.LogError("HandUI is not found.");
        }
    }

    public void OnEventStart(HexTile tile)
    {
        AudioManager.Instance.PlaySFX("カード");
        currentTile = tile;
        Debug.Log("Event started on tile: " + tile.TileCoordinates);
        eventButton.gameObject.SetActive(true); 

        eventTypeReceiver?.ReceiveEventType(eventType);
    }

    public void OnEventEnd(HexTile tile)
    {
        AudioManager.Instance.PlaySFXMultipleTimes("カード",3,0.1f);
        if (handUI != null)
        {
            // Random.Range with ints excludes the upper bound, so the +1 makes the count 1 to
            // maxNumberOfCardsToAcquire inclusive, e.g. 1, 2 or 3 for the default of 3; with
            // random count off it is always the maximum.
            int cardCountToAcquire = useRandomCardCount ? Random.Range(1, maxNumberOfCardsToAcquire + 1) : maxNumberOfCardsToAcquire;
            handUI.TriggerMultiCardAcquisition(cardCountToAcquire);
            Debug.Log("Acquired " + cardCountToAcquire + " cards.");
        }

        Debug.Log("Event ended on tile: " + tile.TileCoordinates);
        eventButton.gameObject.SetActive(false); 
        eventTypeReceiver?.EndEvent();
    }

    /// <summary>
    /// Only ends the events; cards are granted when OnEventEnd runs.
    /// </summary>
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
