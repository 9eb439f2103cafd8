/*
 * Shows a panel near the mouse pointer with a description built from a card's effect type and
 * numbers, and hides it again; the panel starts hidden.
 */
using UnityEngine;
using TMPro;

public class CardTooltip : MonoBehaviour
{
    public RectTransform tooltipPanel;
    public TextMeshProUGUI tooltipText;

    private void Start()
    {
        HideTooltip();
    }

    public void ShowTooltip(CardEffect cardEffect, Vector3 position)
    {
        tooltipText.text = GetEffectDescription(cardEffect);
        tooltipPanel.gameObject.SetActive(true);

        // マウスカーソルの位置から450上にツールチップを表示
        Vector2 offset = new Vector2(0, 450f);
        Vector2 localPoint;
        // The mouse position is converted into the parent's local space, and the null camera suits
        // a Screen Space Overlay canvas. The panel then sits 450 units above that point, so a
        // pointer at local (100, -200) places it at (100, 250).
        RectTransformUtility.ScreenPointToLocalPointInRectangle((RectTransform)tooltipPanel.parent, Input.mousePosition, null, out localPoint);
        tooltipPanel.anchoredPosition = localPoint + offset;
    }

    public void HideTooltip()
    {
        tooltipPanel.gameObject.SetActive(false);
    }

    private string GetEffectDescription(CardEffect cardEffect)
    {
        string description = "";
        switch (cardEffect.EffectType)
        {
            case CardEffectType.NullifyDamage:
                description = $"受けるダメージを{cardEffect.Value}回無効化します";
                break;
            case CardEffectType.HealPlayer:
                description = $"{cardEffect.Value}ポイント回復します";
                break;
            case CardEffectType.ExtendTimeLimit:
                description = $"制限時間が{cardEffect.Value}秒延長されます";
                break;
            case CardEffectType.IncreaseAttackPower:
                description = $"攻撃力が{cardEffect.Value}上昇します";
                break;
            case CardEffectType.HealOnCorrectTyping:
                description = $"正確なタイピングで{cardEffect.Value}ポイント回復します（上限{cardEffect.CorrectTypingLimit}回）";
                break;
            case CardEffectType.IncreaseDropCount:
                description = $"ドロップ数が{cardEffect.Value}増加します";
                break;
            default:
                // Any effect type without its own case falls back to the enum name followed by the
                // value, for example a type name and ": 3".
                description = $"{cardEffect.EffectType}: {cardEffect.Value}";
                break;
        }
        return description;
    }
}
