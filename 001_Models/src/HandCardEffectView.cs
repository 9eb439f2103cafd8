/*
 * Fills a card's large and small text and images from a CardEffect, loading the sprite whose name
 * matches the effect type from Resources.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class HandCardEffectView : MonoBehaviour
{
    public TMP_Text cardEffectText; // カード効果のテキストを表示するUI要素
    public TMP_Text smallCardEffectText; // 小さなカード効果のテキストを表示するUI要素
    public Image cardEffectImage; // カード効果の画像を表示するUI要素
    public Image smallCardEffectImage; // 小カード効果の画像を表示するUI要素

    // カード効果のテキスト情報を更新するメソッド
    public void UpdateCardEffectText(CardEffect cardEffect)
    {
        // The large label shows the name and value on two lines, while the small label shows only
        // the value.
        if (cardEffect != null)
        {
            // カード効果のテキストを設定
            cardEffectText.text = $"{cardEffect.Name}\n{cardEffect.Value}";
            smallCardEffectText.text = $"{cardEffect.Value}";

            // カード効果のタイプを/Resources/Sprites/から読み込んで設定
            LoadCardEffectImage(cardEffect.EffectType.ToString());
        }
        else
        {
            cardEffectText.text = "No card effect.";
            cardEffectImage.sprite = null;
        }
    }

    // カード効果の画像を/Resources/Sprites/から読み込んでImageに登録するメソッド
    private void LoadCardEffectImage(string cardEffectName)
    {
        // Resourcesフォルダからスプライトをロード
        Sprite sprite = Resources.Load<Sprite>("Sprites/" + cardEffectName);
        // The path comes from the enum name, so HealPlayer loads Sprites/HealPlayer; a missing
        // sprite clears both images instead of keeping the previous ones.
        if (sprite != null)
        {
            cardEffectImage.sprite = sprite;
            smallCardEffectImage.sprite = sprite;
        }
        else
        {
            Debug.LogWarning("Image for " + cardEffectName + " not found in Resources/Sprites.");
            cardEffectImage.sprite = null;
            smallCardEffectImage.sprite = null;
        }
    }
}
