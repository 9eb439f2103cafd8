using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Which Initialize method ran decides how a click is routed.
/// </summary>
public class CardClickHandler : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    private HandUI handUI;
    private int cardIndex;
    private CardEffect cardEffect; // カード効果データ
    private bool isListCard = false; // 交換リストのカードかどうか
    private bool isUsedCard = false; // ゲーム内で使用したカードかどうか
    private CardTooltip tooltip; // ツールチップへの参照
    /// <summary>
    /// メインハンドのカード初期化
    /// </summary>
    public void Initialize(HandUI ui, int index, CardEffect effect)
    {
        // ui must not be null, because the tooltip is read from it.
        handUI = ui;
        cardIndex = index;
        cardEffect = effect;
        isListCard = false;
        isUsedCard = false;
        
        // ツールチップの参照を取得
        tooltip = handUI.cardTooltip;
    }

    /// <summary>
    /// 交換リストのカード初期化
    /// </summary>
    public void InitializeForList(HandUI ui, int index, CardEffect effect)
    {
        handUI = ui;
        cardIndex = index;
        cardEffect = effect;
        isListCard = true;
        isUsedCard = false;
        
        // ツールチップの参照を取得
        tooltip = handUI.cardTooltip;
    }

    /// <summary>
    /// ゲーム内で使用したカードの初期化
    /// </summary>
    public void InitializeForUsedCard(HandUI ui)
    {
        // Index and effect are not reset; on a new component the effect stays null, so hovering
        // shows no tooltip.
        handUI = ui;

        isListCard = false;
        isUsedCard = true;
        
        // ツールチップの参照を取得
        tooltip = handUI.cardTooltip;
    }
    
    // インタラクト状態
    private bool interactable = true;
    
    public void OnPointerClick(PointerEventData eventData)
    {
        // A card that is not interactable ignores the click and plays no sound.
        if (!interactable)
        {
            return;
        }

        // カードクリック時の処理
        if (handUI != null)
        {
            // The effect can be null for used cards.
            Debug.Log($"Card clicked: {cardEffect?.Name} (Index: {cardIndex})");
            
            // Tested first, so a used card goes to OnUsedCardClicked in every phase.
            if (isUsedCard)
            {
                // ゲーム内で使用したカードの処理
                handUI.OnUsedCardClicked();
            }
            else if (handUI.CurrentPhase == HandUI.Phase.UseCard && !isListCard)
            {
                // カード引きフェーズでメインのカードをクリックした場合は消す
                handUI.RemoveCardWithAnimation(cardIndex, true);
            }
            else if (handUI.CurrentPhase == HandUI.Phase.ListCard)
            {
                // List cards are taken out by index; hand cards are added by their effect.
                if (isListCard)
                {
                    // 交換リストエリアのカードをクリックした場合は削除
                    handUI.RemoveClickedCard(cardIndex);
                }
                else
                {
                    // メインのカードをクリックした場合は交換リストに移動
                    handUI.AddCardToClickedList(cardEffect);
                }
            }
        }
        // Played outside the handUI check, so every click on an interactable card sounds, even
        // one that changes nothing, such as a list card in the DrawCard phase or a card not yet
        // initialized.
        AudioManager.Instance.PlaySFX("カード");
    }

    /// <summary>
    /// マウスカーソルがカードに入った時の処理（ツールチップ表示）
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData)
    {
        // ツールチップを表示
        if (tooltip != null && cardEffect != null)
        {
            tooltip.ShowTooltip(cardEffect, transform.position);
        }
    }

    /// <summary>
    /// マウスカーソルがカードから出た時の処理（ツールチップ非表示）
    /// </summary>
    public void OnPointerExit(PointerEventData eventData)
    {
        // ツールチップを非表示
        if (tooltip != null)
        {
            tooltip.HideTooltip();
        }
    }


    /// <summary>
    /// カードのインタラクト状態を設定
    /// </summary>
    public void SetInteractable(bool state)
    {
        interactable = state;
    }
}
