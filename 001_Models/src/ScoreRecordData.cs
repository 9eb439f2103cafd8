using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// これまでのプレイの記録
/// </summary>
[CreateAssetMenu(fileName = "ScoreRecordData", menuName = "ScriptableObjects/ScoreRecordData", order = 1)]
public class ScoreRecordData : ScriptableObject
{
    public int totalGameOverCount; // ゲームオーバー回数
    public int clearedStages; // クリアしたステージ数
    public int battleTile; // クリアした戦闘マス数
    public int treasureTile; // 開けた宝箱の数
    public int destroyedEnemyCount; // 倒した敵の数
    public int clearedTexts; // 打ち終えた文章の数
    /// <summary>
    /// One entry per call, with no cap or averaging.
    /// </summary>
    public List<float> typingSpeeds = new List<float>(); // 各リザルトの平均タイピング速度

    public void AddTypingSpeed(float speed)
    {
        typingSpeeds.Add(speed);
    }
}
