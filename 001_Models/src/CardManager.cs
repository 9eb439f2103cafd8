/*
 * Tracks the one card effect in use and applies it through an injected GameInitializer. VContainer
 * supplies GameInitializer and CardData through Construct. UseCard accepts a card only while none
 * is active, records it into CardData and raises OnCardEffectApplied. ResetCardEffects frees the
 * slot again.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using VContainer;
using System.Collections.Generic;

public class CardManager : MonoBehaviour
{
    public List<CardEffect> availableCards; // 使用可能なカードのリスト

    private CardEffect activeCard; // 現在アクティブなカード

    private GameInitializer _gameInitializer;
    private CardData _cardData;

    public event System.Action<CardEffect> OnCardEffectApplied;
    public event System.Action OnCardEffectReset;

    [Inject]
    public void Construct(GameInitializer gameInitializer, CardData cardData)
    {
        _gameInitializer = gameInitializer;
        _cardData = cardData;

        Debug.Log("GameInitializer injected: " + (_gameInitializer != null));
        Debug.Log("CardData injected: " + (_cardData != null));
    }

    public void UseCard(CardEffect cardEffect)
    {
        // A second card is rejected until ResetCardEffects sets activeCard back to null.
        if (activeCard == null)
        {
            activeCard = cardEffect;
            ApplyCardEffect(cardEffect);
            // The card is saved and the event is raised even when ApplyCardEffect returned early
            // because of the Nanido scene or a missing initializer.
            cardEffect.SaveToScriptableObject(_cardData);
            OnCardEffectApplied?.Invoke(cardEffect);
            Debug.Log("Card used: " + cardEffect.Name);
        }
        else
        {
            Debug.Log("Another card is already in use.");
        }
    }

    public void ResetCardEffects()
    {
        activeCard = null;
        OnCardEffectReset?.Invoke();
        Debug.Log("Card effects reset.");
    }

    private void ApplyCardEffect(CardEffect cardEffect)
    {
        // Nanidoシーンが起動されている場合は、カードの効果を発揮しない処理（キャラ管理のみ）
        if (SceneManager.GetActiveScene().name == "Nanido")
        {
            Debug.Log("Nanido scene active. Card effect will not be applied.");
            return;
        }

        if (_gameInitializer == null)
        {
            Debug.LogError("GameInitializer is not set. Card effect will not be applied.");
            return;
        }

        _gameInitializer.ApplyCardEffect(cardEffect);
    }

    public CardEffect GetActiveCard()
    {
        return activeCard;
    }
}
