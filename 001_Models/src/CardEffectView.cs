/*
 * Shows the player's current card in a TextMeshPro label. VContainer calls Construct with the
 * GameInitializer, which fills the text from GetActiveCardEffect and subscribes to the applied and
 * reset events. OnDestroy removes both handlers.
 */
using UnityEngine;
using TMPro;
using VContainer;

public class CardEffectView : MonoBehaviour
{
    public TMP_Text cardEffectText;  // UIのテキスト
    private GameInitializer gameInitializer;
    /// <summary>
    /// Stored so OnDestroy can remove this same delegate instance. A new lambda written there would
    /// not match and would stay subscribed.
    /// </summary>
    private System.Action onCardEffectReset;

    [Inject]
    public void Construct(GameInitializer gameInitializer)
    {
        this.gameInitializer = gameInitializer;

        if (gameInitializer == null)
        {
            Debug.LogError("GameInitializer not found in the scene.");
            // With no initializer nothing is subscribed, and OnDestroy also skips unsubscribing.
            return;
        }

        // プレイヤーが保持しているカードの状態を取得して表示
        UpdateCardEffectText(gameInitializer.GetActiveCardEffect());

        // カードが使用されたらテキストを更新
        gameInitializer.OnCardEffectApplied += UpdateCardEffectText;

        // カードがリセットされた場合にもUIを更新
        onCardEffectReset = () => UpdateCardEffectText(null);
        gameInitializer.OnCardEffectReset += onCardEffectReset;
    }

    // カードの効果をUIに表示
    private void UpdateCardEffectText(CardEffect activeCard)
    {
        if (activeCard != null)
        {
            cardEffectText.text = $"Active Card: {activeCard.Name} (Value: {activeCard.Value})";
        }
        else
        {
            cardEffectText.text = "No active card.";
        }
    }

    // オブジェクトが破棄される際に、イベントの登録を解除
    private void OnDestroy()
    {
        if (gameInitializer != null)
        {
            gameInitializer.OnCardEffectApplied -= UpdateCardEffectText;
            gameInitializer.OnCardEffectReset -= onCardEffectReset;
        }
    }
}
