using UnityEngine;
using TMPro;

public class CardEffectDisplay : MonoBehaviour
{
    public CardData cardData; // ScriptableObject の参照
    public TMP_Text cardEffectText; // UIテキストの参照

    // Start is called before the first frame update
    void Start()
    {
        // cardData が設定されているかを確認
        if (cardData == null)
        {
            // Missing references are only logged; the text is then never written.
            Debug.LogError("CardData is not set.");
            return;
        }

        // cardEffectText が設定されているかを確認
        if (cardEffectText == null)
        {
            Debug.LogError("CardEffectText (TMP_Text) is not set.");
            return;
        }

        // アクティブなカードの変更を購読して表示
        cardData.OnCardEffectChanged += UpdateCardEffectText;
        UpdateCardEffectText();
    }

    void OnDestroy()
    {
        if (cardData != null)
        {
            cardData.OnCardEffectChanged -= UpdateCardEffectText;
        }
    }

    // テキスト更新処理
    private void UpdateCardEffectText()
    {
        // CardData からアクティブなカードの情報を取得して表示
        if (cardData.hasActiveCard && cardData.activeCard != null)
        {
            // Shows a card only when the flag is set and the reference is non-null; otherwise it
            // falls back to "No active card."
            cardEffectText.text = $"Active Card: {cardData.activeCard.Name}\nEffect: {cardData.activeCard.EffectType}\nValue: {cardData.activeCard.Value}";
        }
        else
        {
            cardEffectText.text = "No active card.";
        }
    }
}
