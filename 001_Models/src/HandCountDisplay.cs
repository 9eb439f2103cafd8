/*
 * Shows the hand total against the limit and refreshes it on each OnHandCountChanged event from
 * CardHandManager.
 */
using UnityEngine;
using TMPro;

public class HandCountDisplay : MonoBehaviour
{
    public CardHandManager cardHandManager;
    public TMP_Text handCountText;

    private void Start()
    {
        if (cardHandManager == null)
        {
            Debug.LogError("CardHandManager is not set.");
            return;
        }

        if (handCountText == null)
        {
            Debug.LogError("HandCountText is not set.");
            return;
        }

        cardHandManager.OnHandCountChanged += UpdateHandCountText;
        // Draws the current count once at start, because no event fires until the next change.
        UpdateHandCountText(cardHandManager.GetCurrentHandCount());
    }

    private void OnDestroy()
    {
        if (cardHandManager != null)
        {
            cardHandManager.OnHandCountChanged -= UpdateHandCountText;
        }
    }

    private void UpdateHandCountText(int currentHandCount)
    {
        // The total includes the in-use card, so 3 in hand plus one active card with a limit of 5
        // shows 4/5.
        handCountText.text = $"{currentHandCount}/{cardHandManager.playerStatusData.hand}";
    }
}
