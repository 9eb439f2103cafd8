using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 難易度の拡張メソッドを定義するクラス
/// </summary>
public static class DifficultyLevelExtensions
{
    /// <summary>
    /// 難易度が指定された範囲内にあるかを判定する拡張メソッド
    /// </summary>
    public static bool IsInRange(this Enums.DifficultyLevel value, Enums.DifficultyLevel start, Enums.DifficultyLevel end)
    {
        // Both ends are inclusive; with start greater than end the result is always false.
        return value >= start && value <= end;
    }

    /// <summary>
    /// 難易度の範囲を列挙する拡張メソッド
    /// </summary>
    public static IEnumerable<Enums.DifficultyLevel> GetRange(Enums.DifficultyLevel start, Enums.DifficultyLevel end)
    {
        // Steps through every underlying integer from start to end inclusive, so values between
        // defined members are yielded too; start after end yields nothing.
        for (var current = start; current <= end; current++)
        {
            yield return current;
        }
    }
}

/// <summary>
/// ワールド難易度ごとのパラメータ範囲を格納するScriptableObject
/// </summary>
[ExcelAssetAttribute]
public class WorldDifficultyRange : ScriptableObject
{
    /// <summary>
    /// タイマー延長のパラメータ範囲リスト
    /// </summary>
    public List<ParamRange> ExtendTimeLimit;

    /// <summary>
    /// プレイヤーの回復量のパラメータ範囲リスト
    /// </summary>
    public List<ParamRange> HealPlayer;

    /// <summary>
    /// シールド値のパラメータ範囲リスト
    /// </summary>
    public List<ParamRange> NullifyDamage;

    /// <summary>
    /// 正答時の回復量のパラメータ範囲リスト
    /// </summary>
    public List<ParamRange> HealOnCorrectTyping;

    /// <summary>
    /// 攻撃力増加のパラメータ範囲リスト
    /// </summary>
    public List<ParamRange> IncreaseAttackPower;

    /// <summary>
    /// ドロップ数増加のパラメータ範囲リスト
    /// </summary>
    public List<ParamRange> IncreaseDropCount;

    /// <summary>
    /// パラメータの最小値と最大値、及びその範囲の制限を保持するクラス
    /// </summary>
    [Serializable]
    public class ParamRange
    {
        /// <summary>
        /// ワールド難易度
        /// </summary>
        public WorldDifficulty worldDifficulty;

        /// <summary>
        /// Excelから取得した最小値
        /// </summary>
        public int min;

        /// <summary>
        /// Excelから取得した最大値
        /// </summary>
        public int max;

        /// <summary>
        /// 最小値として許容される最大値
        /// </summary>
        public int limMin;

        /// <summary>
        /// 最大値として許容される最小値
        /// </summary>
        public int limMax;
    }
}
