using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 手持ちカードの保存先。PlayerPrefs に JSON で残す
/// </summary>
[CreateAssetMenu(fileName = "HandData", menuName = "ScriptableObjects/HandData", order = 1)]
public class HandData : ScriptableObject
{
    [System.Serializable]
    public class CardEffectData
    {
        public string Name;
        public CardEffectType EffectType;
        public int Value;
        public int Duration;
        public int CorrectTypingLimit;
    }

    private const string PlayerPrefsKey = "HandData";

    public List<CardEffectData> hand = new List<CardEffectData>();

    /// <summary>
    /// Null cards are dropped. This fills only the in-memory list; nothing reaches PlayerPrefs
    /// until SaveToPlayerPrefs is called.
    /// </summary>
    public void SaveHand(List<CardEffect> cards)
    {
        hand.Clear();
        foreach (var card in cards)
        {
            if (card != null)
            {
                hand.Add(CardEffect.ToData(card));
            }
        }
    }

    public List<CardEffect> LoadHand()
    {
        var cards = new List<CardEffect>();
        foreach (var data in hand)
        {
            cards.Add(CardEffect.FromData(data));
        }
        return cards;
    }

    // 保存済みの手札も消す
    public void ClearHand()
    {
        hand.Clear();
        SaveToPlayerPrefs();
    }

    public void SaveToPlayerPrefs()
    {
        // The whole asset is serialized, meaning the hand list; the const key is not a serialized
        // field.
        PlayerPrefs.SetString(PlayerPrefsKey, JsonUtility.ToJson(this));
        PlayerPrefs.Save();
    }

    public void LoadFromPlayerPrefs()
    {
        // With no saved key, the current in-memory hand stays as it is.
        if (PlayerPrefs.HasKey(PlayerPrefsKey))
        {
            JsonUtility.FromJsonOverwrite(PlayerPrefs.GetString(PlayerPrefsKey), this);
        }
    }
}
