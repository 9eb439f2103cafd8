/*
 * Keeps the player's hand of card effects and the single in-use card, and saves both to
 * PlayerPrefs. Awake loads the hand from handData and trims it to the playerStatusData.hand limit.
 * Start clears everything when firstMapIn marks the first entry to the map. Every change to the
 * hand saves it and raises OnHandChanged; count changes go through NotifyHandCountChanged, which
 * also fires OnHandCountChanged, opens the HandUI discard flow when over the limit, and saves both
 * hand and used card. Using a card first puts any card already in use back into the hand, then
 * copies the new one into cardData.
 */
using UnityEngine;
using System.Collections; // IEnumeratorのためのインポート
using System.Collections.Generic; // Listのためのインポート

public class CardHandManager : MonoBehaviour
{
    public CardData cardData; // 使用中のカード情報
    public WorldDifficultyRange difficultyRange; // 難易度範囲
    public DifficultyData difficultyData; // 難易度情報
    public HandData handData; // キャラクター情報
    public CardEffect usedCardEffect; // 使用されたカードのエフェクト
    public PlayerStatusData playerStatusData; // プレイヤーのステータス情報
    [SerializeField]
    public List<CardEffect> handCards = new List<CardEffect>(); // プレイヤーの手持ちカード

    public event System.Action OnHandChanged; // 手持ちカードの変更イベント
    public event System.Action OnUsedCardDeleted; // 使用中のカード消失イベント
    /// <summary>
    /// Carries the total of hand cards plus the in-use card, as computed by GetCurrentHandCount.
    /// </summary>
    public event System.Action<int> OnHandCountChanged; // 手持ちカード数変更イベント

    public FirstMapIn firstMapIn; // FirstMapInスクリプト
    /// <summary>
    /// Guards WaitForAnimationAndNotify so that only one delayed count update runs at a time.
    /// </summary>
    private bool isAnimationPlaying = false; // アニメーション再生中フラグ

    private void Awake()
    {
        // Any missing reference stops Awake before the hand is loaded or trimmed, so the list
        // keeps whatever it was serialized with.
        if (cardData == null) { Debug.LogError("CardData is not set."); return; }
        if (difficultyRange == null) { Debug.LogError("Difficulty range is not set."); return; }
        if (difficultyData == null) { Debug.LogError("DifficultyData is not set."); return; }
        if (usedCardEffect == null) { Debug.LogError("UsedCardEffect is not set."); return; }
        if (playerStatusData == null) { Debug.LogError("PlayerStatusData is not set."); return; }

        if (handData != null)
        {
            // PlayerPrefs are read into handData before LoadHand, so the list reflects the last
            // saved session.
            handData.LoadFromPlayerPrefs();
            handCards = handData.LoadHand(); // 手持ちカードをロード
        }

        // 手持ちカードの数が上限を超えている場合は超過分を削除
        RemoveExcessCards();
    }

    private void Start()
    {
        // カードを総取りするスクリプトを通過するかのチェック
        if (firstMapIn != null && firstMapIn.isFirstMapIn)
        {
            // Both the in-use card and the hand are emptied, and each of these calls saves and
            // raises its own notifications.
            ClearUsedCard();
            ClearHand();    
            Debug.Log("Cleared hand and used card because it is the first map in.");
        }

        // Listeners get the count after any clearing above, and the limit check and both saves run
        // here as well.
        NotifyHandCountChanged();

        // 場面遷移時に手持ちカードと使用中のカードを保存
        SaveHandData();
        SaveCardData();
    }

    private void OnDestroy()
    {
        if (handData != null)
        {
            handData.SaveHand(handCards);
            handData.SaveToPlayerPrefs();
        }
    }

    public void AddCardToHand(CardEffect cardEffect)
    {
        if (cardEffect != null)
        {
            handCards.Add(cardEffect);
            SaveHandData();
            Debug.Log("Card added to hand: " + cardEffect.Name);
            OnHandChanged?.Invoke(); // 手持ちカードの変更を通知

            // アニメーションが完了するのを待つ
            StartCoroutine(WaitForAnimationAndNotify());
        }
        else
        {
            Debug.LogError("Cannot add a null card to hand.");
        }
    }

    private IEnumerator WaitForAnimationAndNotify()
    {
        // While a wait is already running, this call schedules nothing extra; the running wait
        // reads the count when it ends, so cards added during the 0.5 second wait are still
        // counted.
        if (!isAnimationPlaying)
        {
            isAnimationPlaying = true;
            yield return new WaitForSeconds(0.5f); // アニメーション再生時間に依存
            NotifyHandCountChanged();
            isAnimationPlaying = false;
        }
    }

    // ランダムなカードエフェクトを生成するメソッド
    public CardEffect GetRandomCardEffect()
    {
        CardEffectType randomType = GetRandomCardEffectType(); //ランダムなカードを設定（通常）

        return CardEffect.CreateRandomCardEffect(randomType, difficultyData.worldDifficulty, difficultyRange);
    }

    // 手持ちにランダムなカードエフェクトを追加
    public void AddRandomCardToHand()
    {
        CardEffect randomCard = GetRandomCardEffect();
        if (randomCard != null)
        {
            AddCardToHand(randomCard);
            Debug.Log("Random card added to hand: " + randomCard.Name);
        }
    }
    public void UseCardFromHand(int cardIndex)
    {
        if (cardIndex >= 0 && cardIndex < handCards.Count)
        {
            CardEffect cardEffect = handCards[cardIndex];
            // SetUsedCard may append the previous in-use card to the end of the hand, which leaves
            // cardIndex on the same card: with hand [A, B], active X and index 0, the hand becomes
            // [A, B, X] and then [B, X].
            SetUsedCard(cardEffect);
            Debug.Log("Card used from hand: " + cardEffect.Name);
            handCards.RemoveAt(cardIndex);
            SaveHandData();
            OnHandChanged?.Invoke(); // 手持ちカードの変更を通知
            NotifyHandCountChanged(); // 手持ちカード数変更を通知
        }
        else
        {
            Debug.LogError("Invalid card index.");
        }
    }

    // 手持ちからカードを削除するメソッド
    public void RemoveCardFromHand(int cardIndex)
    {
        if (cardIndex >= 0 && cardIndex < handCards.Count)
        {
            CardEffect removedCard = handCards[cardIndex];
            handCards.RemoveAt(cardIndex);
            SaveHandData();
            Debug.Log("Card removed from hand: " + removedCard.Name);
            OnHandChanged?.Invoke(); // 手持ちカードの変更を通知
            NotifyHandCountChanged(); // 手持ちカード数変更を通知
        }
        else
        {
            Debug.LogError("Invalid card index.");
        }
    }

    // 手持ちの全カードを削除するメソッド
    public void ClearHand()
    {
        handCards.Clear();
        SaveHandData();
        Debug.Log("All cards removed from hand.");
        OnHandChanged?.Invoke(); // 手持ちカードの変更を通知
        NotifyHandCountChanged(); // 手持ちカード数変更を通知
    }

    // デバッグ用：現在の手持ちカードを表示するメソッド
    public void DisplayHand()
    {
        Debug.Log("Hand contains:");
        foreach (CardEffect card in handCards)
        {
            Debug.Log("- " + card.Name);
        }
    }

    // 使用中のカードにカードをセットするメソッド
    public void SetUsedCard(CardEffect cardEffect)
    {
        if (cardData.hasActiveCard && cardData.activeCard != null)
        {
            AddCardToHand(CreateCardEffectFromActiveCard()); // 使用済みカードを手持ちに戻す
        }

        // The chosen card's fields are copied into the usedCardEffect asset, which is then passed
        // to cardData.SwapCardEffect.
        usedCardEffect.Name = cardEffect.Name;
        usedCardEffect.EffectType = cardEffect.EffectType;
        usedCardEffect.Value = cardEffect.Value;
        usedCardEffect.Duration = cardEffect.Duration;
        usedCardEffect.CorrectTypingLimit = cardEffect.CorrectTypingLimit;
        cardData.SwapCardEffect(usedCardEffect); // スワップ
        OnHandChanged?.Invoke(); // UI更新をトリガー
    }

    public void ClearUsedCard()
    {
        Debug.LogError("使用カードクリア");
        cardData.ClearCardEffect();
        SaveCardData();
        OnHandChanged?.Invoke(); // UI更新をトリガー
    }

    public void TriggerUsedCardReturnAndDeletion()
    {
        // Acts only when cardData reports an active card; a copy goes back into the hand before
        // cardData is cleared, so the total stays the same: 2 in hand plus 1 active becomes 3 in
        // hand plus 0.
        if (cardData.hasActiveCard)
        {
            AddCardToHand(CreateCardEffectFromActiveCard()); // 使用済みカードを手持ちに戻す      
            ClearUsedCard();
            OnUsedCardDeleted?.Invoke(); // 使用中のカード消失を通知
            NotifyHandCountChanged(); // 手持ちカード数変更を通知
        }
    }

    private void SaveHandData()
    {
        if (handData != null)
        {
            handData.SaveHand(handCards);
            handData.SaveToPlayerPrefs();
        }
    }

    private void SaveCardData()
    {
        // The whole cardData object is serialized to JSON under the ActiveCard key.
        PlayerPrefs.SetString("ActiveCard", JsonUtility.ToJson(cardData));
        PlayerPrefs.Save();
    }

    private CardEffect CreateCardEffectFromActiveCard()
    {
        // A new CardEffect instance is created so that the hand entry is a separate object from
        // cardData.activeCard.
        CardEffect card = ScriptableObject.CreateInstance<CardEffect>();
        card.Name = cardData.activeCard.Name;
        card.EffectType = cardData.activeCard.EffectType;
        card.Value = cardData.activeCard.Value;
        card.Duration = cardData.activeCard.Duration;
        card.CorrectTypingLimit = cardData.activeCard.CorrectTypingLimit;
        return card;
    }

    private CardEffectType GetRandomCardEffectType()
    {
     
        System.Array values = System.Enum.GetValues(typeof(CardEffectType));
        // Random.Range with int arguments excludes the upper bound, so each enum value has an
        // equal chance.
        return (CardEffectType)values.GetValue(Random.Range(0, values.Length));
    }
    // 手持ちのカード数と使用中のカード数の合計を取得し、上限を超えているかチェック
    private void CheckHandLimit()
    {
        // The limit includes the in-use card: 3 hand cards plus an active card against a limit of
        // 3 gives 4, which opens the discard UI.
        if (GetCurrentHandCount() > playerStatusData.hand)
        {            
            Debug.Log("Hand limit exceeded, triggering discard event.");
            FindObjectOfType<HandUI>().OnDiscardEventTriggered();
        }
    }

    // 現在の手持ちカード数と使用中のカードを合わせた総数を取得するメソッド
    public int GetCurrentHandCount()
    {
        int totalCount = handCards.Count;
        if (cardData.hasActiveCard && cardData.activeCard != null)
        {
            totalCount += 1;
        }
        return totalCount;
    }

    private void NotifyHandCountChanged()
    {
        int currentHandCount = GetCurrentHandCount();
        // The count event runs before the limit check, and both saves come last.
        OnHandCountChanged?.Invoke(currentHandCount);
        CheckHandLimit(); // カード変更時に上限チェック
        SaveHandData();
        SaveCardData();
    }

    private void RemoveExcessCards()
    {
        // The in-use card counts toward the excess, but only hand cards are removed: 5 in hand
        // plus an active card with a limit of 4 gives 2, and two hand cards chosen at random are
        // dropped.
        int excessCount = GetCurrentHandCount() - playerStatusData.hand;
        if (excessCount > 0)
        {
            for (int i = 0; i < excessCount; i++)
            {
                int randomIndex = Random.Range(0, handCards.Count);
                handCards.RemoveAt(randomIndex);
            }
            SaveHandData();
            OnHandChanged?.Invoke();
            NotifyHandCountChanged();
        }
    }
}
