using UnityEngine;

/// <summary>
/// A single counter; nothing here bounds or resets totalProgress.
/// </summary>
[CreateAssetMenu(fileName = "GameProgressData", menuName = "ScriptableObjects/GameProgressData", order = 1)]
public class GameProgressData : ScriptableObject
{
    public int totalProgress; // 解放したワールド数とクリアしたステージ数の合計
}
