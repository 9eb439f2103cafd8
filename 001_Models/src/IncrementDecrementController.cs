/*
 * Holds a counter from 1 to 99, shown in a text field and changed by increment, decrement and
 * reset buttons. Other code reads it with GetCurrentValue and can lock all three buttons with
 * ToggleButtonsInteractable.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class IncrementDecrementController : MonoBehaviour
{
    public TMP_Text numberText;
    public Button incrementButton;
    public Button decrementButton;
    public Button resetButton;

    private int currentValue = 1;
    private const int MinValue = 1;
    private const int MaxValue = 99;

    void Start()
    {
        UpdateNumberText();
        incrementButton.onClick.AddListener(IncrementValue);
        decrementButton.onClick.AddListener(DecrementValue);
        resetButton.onClick.AddListener(ResetValue);
    }

    void IncrementValue()
    {
        // At 99 increment does nothing, so the value never exceeds the maximum.
        if (currentValue < MaxValue)
        {
            currentValue++;
            UpdateNumberText();
        }
    }

    void DecrementValue()
    {
        // At 1 decrement does nothing, so the value never drops below the minimum.
        if (currentValue > MinValue)
        {
            currentValue--;
            UpdateNumberText();
        }
    }

    public void ResetValue()
    {
        // Reset returns to the minimum, 1, not to zero.
        currentValue = MinValue;
        UpdateNumberText();
    }

    public void ToggleButtonsInteractable(bool interactable)
    {
        incrementButton.interactable = interactable;
        decrementButton.interactable = interactable;
        resetButton.interactable = interactable;
    }

    void UpdateNumberText()
    {
        numberText.text = currentValue.ToString();
    }

    public int GetCurrentValue()
    {
        return currentValue;
    }
}
