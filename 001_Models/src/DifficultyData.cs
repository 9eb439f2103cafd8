using UnityEngine;

/// <summary>
/// 選択された難易度と、挑戦中のステージの状態を持つアセット
/// </summary>
[CreateAssetMenu(fileName = "DifficultyData", menuName = "ScriptableObjects/DifficultyData", order = 1)]
public class DifficultyData : ScriptableObject
{
    public Enums.DifficultyLevel selectedDifficulty; // 選択された難易度
    public WorldDifficulty worldDifficulty; // カード効果の範囲を決めるワールド難易度
    /// <summary>
    /// Only ever increased here; nothing in this class resets it or clears isFirstfloor and
    /// misscount.
    /// </summary>
    public int stagefloor; // 現在の階層
    public bool isFirstfloor; // 最初の階層かどうか
    public int misscount; // ミス数

    public void IncrementStageFloor()
    {
        stagefloor++;
    }
}
