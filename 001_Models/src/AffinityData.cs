using System;
using UnityEngine;

/// <summary>
/// ヒロインの好感度。currentMaxAffinity に達するとレベルが上がり、超えた分は次のレベルへ持ち越す
/// </summary>
[CreateAssetMenu(fileName = "AffinityData", menuName = "ScriptableObjects/AffinityData", order = 1)]
public class AffinityData : ScriptableObject
{
    /// <summary>
    /// A negative amount lowers currentAffinity but never lowers level; the loop below only moves
    /// upward.
    /// </summary>
    public int level; // 0から数えたレベル
    public int currentAffinity; // 現在のレベル内の好感度
    public int currentMaxAffinity = 100; // 次のレベルまでに必要な好感度

    public event Action<int> OnAffinityChanged;

    public void IncreaseAffinity(int amount)
    {
        currentAffinity += amount;
        // The currentMaxAffinity > 0 guard stops an endless loop when the threshold is zero or
        // negative. Example: max 100, affinity 90, +230 gives 320, then three level-ups leave 20.
        while (currentMaxAffinity > 0 && currentAffinity >= currentMaxAffinity)
        {
            currentAffinity -= currentMaxAffinity;
            level++;
        }
        // Raised once per call, after all level-ups, with the carried-over value rather than the
        // amount added.
        OnAffinityChanged?.Invoke(currentAffinity);
    }

    // 表示用のレベル（1から）
    public int GetDisplayedLevel()
    {
        return level + 1;
    }
}
