/*
 * Runs the heal event on a map tile. Starting it shows a button and the shared event panel, and
 * clicking the button ends the tile's and the player's event, then restores a random amount of HP.
 * Scene objects it needs are looked up once in Start, so OnEventStart expects Start to have run
 * and the button to be assigned.
 */
using UnityEngine;
using UnityEngine.UI;
using HexEditor;

public class HealEventButton : MonoBehaviour, IHexTileEvent
{
    public Button eventButton;
    [SerializeField] private Sprite _eventSprite;
    public Sprite eventSprite => _eventSprite;

    public string EventText => null;

    private PlayerController playerController; 
    private PlayerStatusInMap playerStatusInMap; 
    private HexTile currentTile; 
    private EventTypeReceiver eventTypeReceiver;

    public MapEventType eventType = MapEventType.Heal;
    private void Start()
    {
        playerController = FindObjectOfType<PlayerController>();
        playerStatusInMap = FindObjectOfType<PlayerStatusInMap>();
        eventTypeReceiver = FindObjectOfType<EventTypeReceiver>();

        if (eventButton == null)
        {
            Debug.LogError("Event button is not assigned.");
            return;
        }

        eventButton.gameObject.SetActive(false);
        eventButton.onClick.AddListener(OnButtonClicked);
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
        AudioManager.Instance.PlaySFX("回復");
        Debug.Log("Event ended on tile: " + tile.TileCoordinates);
        eventButton.gameObject.SetActive(false); 
        eventTypeReceiver?.EndEvent();
    }

    /// <summary>
    /// The tile and the player are told to end the event before the heal is applied; each step is
    /// skipped if its reference was not found.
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

        if (playerStatusInMap != null && playerStatusInMap.playerStatusData != null)
        {
            HealPlayer(playerStatusInMap.playerStatusData);
        }
    }

    /// <summary>
    /// The heal range runs from a fifth of max HP, by integer division, up to the full max, e.g.
    /// maxhp 100 gives 20 to 100.
    /// </summary>
    private void HealPlayer(PlayerStatusData playerStatusData)
    {
        int maxHp = playerStatusData.maxhp;
        int minHeal = maxHp / 5;
        int maxHeal = maxHp;

        int randomHeal = GetRandomHealAmount(minHeal, maxHeal);
        playerStatusInMap.IncreaseHP(randomHeal);
        Debug.Log("Player healed for " + randomHeal + " HP. Current HP: " + playerStatusData.hp);
    }

    /// <summary>
    /// Tries values from the top down, each with chance 1/heal, so the chance of reaching a value
    /// and stopping there works out to about 1/maxHeal. With 20..100, each value from 21 to 100
    /// comes up about 1% of the time, and the fallback makes 20 about 20%.
    /// </summary>
    private int GetRandomHealAmount(int minHeal, int maxHeal)
    {
        for (int heal = maxHeal; heal >= minHeal; heal--)
        {
            float probability = 1f / heal;

            if (Random.value < probability)
            {
                return heal;
            }
        }

        return minHeal;
    }
}
