using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 敵を倒した時に落ちるアイテムを ItemAppearData から抽選する
/// </summary>
public class DropTableManager : MonoBehaviour
{
    public int baseDropCount = 1; // 1回の撃破で落ちるアイテム数

    /// <summary>
    /// level を範囲に含む行から count 回、等確率で選んだアイテムIDを返す
    /// </summary>
    public List<int> RollDrops(ItemAppearData itemAppearData, Enums.DifficultyLevel level, int count)
    {
        // Both ends of the range are inclusive, and the comparison follows the enum's underlying
        // order.
        var candidates = itemAppearData.appearData.FindAll(item => item.start <= level && level <= item.end);
        var drops = new List<int>();
        if (candidates.Count == 0)
        {
            Debug.LogWarning($"No items available for stage {level}");
            return drops;
        }
        // A count of zero or less returns an empty list. Picks are drawn with replacement, so one
        // id can appear several times.
        for (int i = 0; i < count; i++)
        {
            // The integer Random.Range excludes its upper bound, so every index from 0 to Count -
            // 1 is possible.
            drops.Add(candidates[Random.Range(0, candidates.Count)].id);
        }
        return drops;
    }
}
