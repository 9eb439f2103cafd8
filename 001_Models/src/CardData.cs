/*
 * Asset that holds one active card effect together with a flag. SwapCardEffect and ClearCardEffect
 * both update the pair and then raise OnCardEffectChanged so subscribed views can redraw.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "CardData", menuName = "ScriptableObjects/CardData", order = 1)]
public class CardData : ScriptableObject
{
    public CardEffect activeCard;
    public bool hasActiveCard;

    public event System.Action OnCardEffectChanged;

    // カード効果を入れ替える
    public void SwapCardEffect(CardEffect newCardEffect)
    {
        activeCard = newCardEffect;
        hasActiveCard = true;
        OnCardEffectChanged?.Invoke();

        Debug.Log("Card effect swapped: " + newCardEffect.Name);
    }

    // カード効果をリセットする
    public void ClearCardEffect()
    {
        activeCard = null;
        hasActiveCard = false;
        OnCardEffectChanged?.Invoke();

        Debug.Log("Card effect cleared.");
    }
}
