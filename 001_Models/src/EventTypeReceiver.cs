/*
 * Shows one event panel for whichever map event the player has reached. Start hides the panel and
 * the treasure label. ReceiveEventType turns the panel on and fills its label and image for the
 * given MapEventType, and EndEvent hides both again. Event components in the scene call
 * ReceiveEventType when their event begins and EndEvent when it ends, so the panel's visibility is
 * state they share.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class EventTypeReceiver : MonoBehaviour
{
    [SerializeField] private TMP_Text eventText;
    [SerializeField] private GameObject eventObject; 
    [SerializeField] private Image eventImage;
    [SerializeField] private GameObject TreasureText;

    /// <summary>
    /// Only reports missing references; the panel and treasure label start hidden so nothing shows
    /// before the first event.
    /// </summary>
    private void Start()
    {
        if (eventText == null)
        {
            Debug.LogError("Event Text (TMP) is not assigned.");
        }

        if (eventObject == null)
        {
            Debug.LogError("Event Object is not assigned.");
        }
        else
        {
            eventObject.SetActive(false);
        }

        if (TreasureText == null)
        {
            Debug.LogError("Treasure Text is not assigned.");
        }
        else
        {
            TreasureText.SetActive(false);
        }

        if (eventImage == null)
        {
            Debug.LogError("Event Image is not assigned.");
        }
    }

    /// <summary>
    /// Any missing reference logs and returns before the panel is shown, so a half-set-up panel
    /// never appears.
    /// </summary>
    public void ReceiveEventType(MapEventType eventType)
    {
        if (eventText == null)
        {
            Debug.LogError("Event Text (TMP) is not assigned.");
            return;
        }

        if (eventObject == null)
        {
            Debug.LogError("Event Object is not assigned.");
            return;
        }

        if (eventImage == null)
        {
            Debug.LogError("Event Image is not assigned.");
            return;
        }

        eventObject.SetActive(true); 

        switch (eventType)
        {
            case MapEventType.Battle:
                eventText.text = "戦闘";
                SetEventSprite("Battle");
                break;
            case MapEventType.Card:
                eventText.text = "カード入手";
                SetEventSprite("Card");
                break;
            case MapEventType.Heal:
                eventText.text = "回復";
                SetEventSprite("Heal");
                break;
            case MapEventType.Extra:
                eventText.text = "エクストラ";
                SetEventSprite("Extra");
                break;
            case MapEventType.Treasure:
                eventText.text = "宝箱";
                SetEventSprite("Treasure");
                TreasureText.SetActive(true);
                break;
            // An unlisted event type gets a placeholder label and keeps whatever sprite the image
            // already had.
            default:
                eventText.text = "Test";
                break;
        }
    }

    /// <summary>
    /// Loads by name from a Resources folder, so the name must match an asset there, e.g. "Heal"
    /// loads Resources/Sprites/Heal; on a miss the previous sprite stays.
    /// </summary>
    private void SetEventSprite(string spriteName)
    {
        Sprite sprite = Resources.Load<Sprite>("Sprites/" + spriteName); 
        if (sprite != null)
        {
            eventImage.sprite = sprite;
        }
        else
        {
            Debug.LogError("Sprite '" + spriteName + "' not found in Resources/Sprites.");
        }
    }

    public void EndEvent()
    {
        if (eventObject != null)
        {
            eventObject.SetActive(false);
            TreasureText.SetActive(false);
        }
    }
}
