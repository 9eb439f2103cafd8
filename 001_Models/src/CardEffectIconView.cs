/*
 * Shows the icon and numeric value of the active card effect and keeps them in sync with
 * GameInitializer's applied and reset events. GameInitializer arrives through VContainer
 * injection, while difficultyData is set in the Inspector. Start subscribes to both events, then
 * shows any effect already active, unless the selected difficulty is a treasure stage. OnDestroy
 * unsubscribes. Effects arriving through the event are shown without the treasure-stage check.
 */
using UnityEngine;
using UnityEngine.UI;
using VContainer;

public class CardEffectIconView : MonoBehaviour
{
    public Image iconImage; // 更新するアイコンの画像
    public TMPro.TextMeshProUGUI valueText; // 値を表示するテキスト
    public DifficultyData difficultyData; // 難易度データ
    private GameInitializer gameInitializer;

    [Inject]
    public void Construct(GameInitializer gameInitializer)
    {
        this.gameInitializer = gameInitializer;
    }

    /// <summary>
    /// Integer division maps 100–199 to 1: 150 gives true, while 99 (0) and 200 (2) give false.
    /// </summary>
    public bool IsTreasureStage(Enums.DifficultyLevel difficultyLevel)
    {
        // 難易度が100台ならばtrueを返す
        return (int)difficultyLevel / 100 == 1;
    }

    private void Start()
    {
        // Without injection, Start exits before subscribing or hiding anything, so the icon and
        // text keep their scene state.
        if (gameInitializer == null)
        {
            Debug.LogError("GameInitializer not found.");
            return;
        }

        // イベントを登録
        gameInitializer.OnCardEffectApplied += OnCardEffectApplied;

        // イベントを登録
        gameInitializer.OnCardEffectReset += OnCardEffectReset;

        // スタート時に現在のカード効果を取得して反映
        var initialCardEffect = gameInitializer.GetActiveCardEffect();
        var difficultyLevel = difficultyData.selectedDifficulty;

        // Both parts are hidden when there is no active effect or on a treasure stage.
        if (initialCardEffect != null && !IsTreasureStage(difficultyLevel))
        {
            ShowIconAndValue(initialCardEffect);
        }
        else
        {
            iconImage.gameObject.SetActive(false);
            valueText.gameObject.SetActive(false);
        }
    }

    private void OnDestroy()
    {
        // イベント解除
        if (gameInitializer != null)
        {
            gameInitializer.OnCardEffectApplied -= OnCardEffectApplied;
            gameInitializer.OnCardEffectReset -= OnCardEffectReset;
        }
    }

    private void OnCardEffectApplied(CardEffect cardEffect)
    {
        ShowIconAndValue(cardEffect);
    }

    private void OnCardEffectReset()
    {
        // アイコンと値を非表示にする
        iconImage.gameObject.SetActive(false);
        valueText.gameObject.SetActive(false);
    }

    /// <summary>
    /// The value text is shown even when the sprite is missing and the icon is hidden.
    /// </summary>
    private void ShowIconAndValue(CardEffect cardEffect)
    {
        // effectTypeに応じたスプライトを選択
        var spritePath = $"Sprites/{cardEffect.EffectType}";
        var sprite = Resources.Load<Sprite>(spritePath);
        if (sprite != null)
        {
            // 画像を切り替える
            iconImage.sprite = sprite;
            iconImage.gameObject.SetActive(true);
        }
        else
        {
            Debug.LogError("Sprite not found for effect type: " + cardEffect.EffectType);
            iconImage.gameObject.SetActive(false); // スプライトが見つからない場合はアイコンを非表示にする
        }

        // 値を更新する
        valueText.text = cardEffect.Value.ToString();
        valueText.gameObject.SetActive(true);
    }
}
