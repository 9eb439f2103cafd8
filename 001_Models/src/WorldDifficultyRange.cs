using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ワールド難易度の列挙型
/// </summary>
public enum WorldDifficulty
{
      /// <summary>
      /// Values encode the world in the tens digit and the stage in the ones digit, e.g.
      /// World3Stage2 = 32. Each ParamRange list is matched against these values.
      /// </summary>
      World1Stage1 = 11,
      World1Stage2 = 12,
      World1Stage3 = 13,
      World1Stage4 = 14,
      World1Stage5 = 15,
      World2Stage1 = 21,
      World2Stage2 = 22,
      World2Stage3 = 23,
      World2Stage4 = 24,
      World2Stage5 = 25,
      World3Stage1 = 31,
      World3Stage2 = 32,
      World3Stage3 = 33,
      World3Stage4 = 34,
      World3Stage5 = 35,
      World4Stage1 = 41,
      World4Stage2 = 42,
      World4Stage3 = 43,
      World4Stage4 = 44,
      World4Stage5 = 45,
      World5Stage1 = 51,
      World5Stage2 = 52,
      World5Stage3 = 53,
      World5Stage4 = 54,
      World5Stage5 = 55
}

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
