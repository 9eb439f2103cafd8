/*
 * Describes one card by its type, value, duration and typing limit, and applies it to game models.
 * ApplyEffect routes Value to the player, the enemy store or the timer according to EffectType.
 * FromData and ToData copy the five fields to and from HandData.CardEffectData.
 * CreateRandomCardEffect draws values from the WorldDifficultyRange row that matches the
 * difficulty's world and stage digits, then names the card by its type.
 */
using UnityEngine;
using System;
using UnityEngine.Assertions;
using Models;

[CreateAssetMenu(fileName = "CardEffect", menuName = "ScriptableObjects/CardEffect", order = 1)]
public class CardEffect : ScriptableObject
{
    // カード名
    public string Name;
    public CardEffectType EffectType; // 効果の種類
    public int Value; // 効果の値
    public int Duration; // 効果の持続時間
    public int CorrectTypingLimit; // 正解タイピングによる回復の回数制限

    // カードの効果をプレイヤーのステータスに適用するメソッド
    public void ApplyEffect(PlayerStatusModel playerStatus, EnemyStatusStoreModel enemyStatusStore, TimerModel timerModel)
    {
        // A type with no case here leaves every model untouched. This method never reads Duration.
        switch (EffectType)
        {
            case CardEffectType.ExtendTimeLimit:
                timerModel.ExtendTimeLimit(Value);
                break;
            case CardEffectType.HealPlayer:
                playerStatus.HealHp(Value);
                break;
            case CardEffectType.NullifyDamage:
                playerStatus.AddTemporaryShield(Value);
                break;
            case CardEffectType.HealOnCorrectTyping:
                // This is the only case that passes a second argument, CorrectTypingLimit,
                // alongside Value.
                playerStatus.AddHealOnCorrectTyping(Value,CorrectTypingLimit);
                break;
            case CardEffectType.IncreaseAttackPower:
                playerStatus.IncreaseAttackPower(Value);
                break;
            case CardEffectType.IncreaseDropCount:
                enemyStatusStore.IncreaseDropCount(Value);
                break;
        }
    
    }
    
    /// <summary>
    /// Writes the fields directly without raising OnCardEffectChanged, unlike
    /// CardData.SwapCardEffect, so subscribed displays are not notified.
    /// </summary>
    public void SaveToScriptableObject(CardData cardData)
    {
        cardData.activeCard = this;
        cardData.hasActiveCard = true;
    }

    /// <summary>
    /// Returns null whenever hasActiveCard is false, even if activeCard still holds a reference.
    /// </summary>
    public static CardEffect LoadFromScriptableObject(CardData cardData)
    {
        if (cardData.hasActiveCard)
        {
            return cardData.activeCard;
        }
        return null; // カードがアクティブでない場合
    }

    

    // データからCardEffectインスタンスを作成
    public static CardEffect FromData(HandData.CardEffectData data)
    {
        // Each call builds a new in-memory instance rather than loading a saved asset.
        CardEffect cardEffect = ScriptableObject.CreateInstance<CardEffect>();
        cardEffect.Name = data.Name;
        cardEffect.EffectType = data.EffectType;
        cardEffect.Value = data.Value;
        cardEffect.Duration = data.Duration;
        cardEffect.CorrectTypingLimit = data.CorrectTypingLimit;
        return cardEffect;
    }

    // CardEffectインスタンスからデータを作成
    public static HandData.CardEffectData ToData(CardEffect cardEffect)
    {
        // Copies the same five fields that FromData reads, so a round trip keeps all of them.
        return new HandData.CardEffectData
        {
            Name = cardEffect.Name,
            EffectType = cardEffect.EffectType,
            Value = cardEffect.Value,
            Duration = cardEffect.Duration,
            CorrectTypingLimit = cardEffect.CorrectTypingLimit
        };
    }

    /// <summary>
    /// CardEffect をランダムに生成するメソッド
    /// </summary>
    /// <param name="effectType">カードの効果種類</param>
    /// <param name="difficulty">ワールド難易度</param>
    /// <param name="difficultyRange">ワールド難易度のパラメータ範囲</param>
    /// <returns>ランダムに生成された CardEffect インスタンス</returns>
    public static CardEffect CreateRandomCardEffect(CardEffectType effectType, WorldDifficulty difficulty, WorldDifficultyRange difficultyRange)
    {
        // ランダムな CardEffect を生成
        CardEffect cardEffect = ScriptableObject.CreateInstance<CardEffect>();
        // Duration is never set here, so it stays 0 for generated cards.
        cardEffect.EffectType = effectType;

        // 指定された難易度の範囲内でランダムに Value を生成
        var range = GetRangeForDifficulty(effectType, difficulty, difficultyRange);
        if (range == null)
        {
            Debug.LogError($"No range found for difficulty: {difficulty} and effect type: {effectType}");
            // Returns null when the type has no list or no row matches, so callers must handle a
            // null card.
            return null;
        }

        // The int overload of Random.Range excludes its upper bound. A row with min 3 and max 6
        // yields 3, 4 or 5, and a row with min equal to max yields min.
        cardEffect.Value = UnityEngine.Random.Range(range.min, range.max);

        // HealOnCorrectTyping の場合は CorrectTypingLimit もランダムで設定
        if (effectType == CardEffectType.HealOnCorrectTyping)
        {
            // This value is drawn separately from the same row as Value, so the limit and the
            // amount usually differ.
            cardEffect.CorrectTypingLimit = UnityEngine.Random.Range(range.min, range.max);
        }

        // The name depends only on the effect type. The difficulty argument does not change it.
        cardEffect.Name = GetCardNameByEffectType(effectType, difficulty);
        

        return cardEffect;
    }

    private static string GetCardNameByEffectType(CardEffectType effectType, WorldDifficulty difficulty)
    {
        // 効果の種類に応じたカード名を設定
        switch (effectType)
        {
            case CardEffectType.ExtendTimeLimit:
                return $"タイマー＋";
            case CardEffectType.HealPlayer:
                return $"ヒール";
            case CardEffectType.NullifyDamage:
                return $"シールド";
            case CardEffectType.HealOnCorrectTyping:
                return $"ドレイン";
            case CardEffectType.IncreaseAttackPower:
                return $"パワーアップ";
            case CardEffectType.IncreaseDropCount:
                return $"ドロップ＋";
            default:
                // Any other type falls back to the enum member's name.
                return $"{effectType}";
        }
    }

    /// <summary>
    /// 効果の種類に基づいて難易度ごとの Range を取得する
    /// </summary>
    private static WorldDifficultyRange.ParamRange GetRangeForDifficulty(CardEffectType effectType, WorldDifficulty difficulty, WorldDifficultyRange difficultyRange)
    {
        // 難易度のフォーマットに基づいてワールドとステージを抽出
        int worldNumber = ((int)difficulty / 100) % 10; // 百の位（ワールド番号）
        // e.g. World_0203 = 203 gives stage 3.
        int stageNumber = (int)difficulty % 10;         // 一の位（ステージ番号）

        // 効果の種類に基づいて対象のリストを選択
        var paramList = effectType switch
        {
            CardEffectType.ExtendTimeLimit => difficultyRange.ExtendTimeLimit,
            CardEffectType.HealPlayer => difficultyRange.HealPlayer,
            CardEffectType.NullifyDamage => difficultyRange.NullifyDamage,
            CardEffectType.HealOnCorrectTyping => difficultyRange.HealOnCorrectTyping,
            CardEffectType.IncreaseAttackPower => difficultyRange.IncreaseAttackPower,
            CardEffectType.IncreaseDropCount => difficultyRange.IncreaseDropCount,
            _ => null,
        };

        // Reached for effect types not listed in the switch above, or when that list field is
        // unassigned.
        if (paramList == null)
        {
            return null;
        }

        // ワールドとステージに基づいて一致する Range を検索
        return paramList.Find(r =>
        {
            // Each row's difficulty is split the same way. A value of 1203 gives (1203 / 100) % 10
            // = 2 and 1203 % 10 = 3, so only the hundreds and ones digits decide a match, and Find
            // returns the first matching row.
            int currentWorldNumber = ((int)r.worldDifficulty / 100) % 10;
            int currentStageNumber = (int)r.worldDifficulty % 10;

            return currentWorldNumber == worldNumber && currentStageNumber == stageNumber;
        });
    }
}
