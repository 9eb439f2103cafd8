/*
 * At startup, logs every completed stage in worldProgressData under a one-based world-stage label.
 */
using UnityEngine;

public class WorldProgressTest : MonoBehaviour
{
    public WorldProgressData worldProgressData;

    // Start is called before the first frame update
    void Start()
    {
        // クリア済みのワールドとステージをログ出力
        LogCompletedWorldStages();
    }

    /// <summary>
    /// クリア済みのワールドとステージをログ出力
    /// </summary>
    public void LogCompletedWorldStages()
    {
        // Walks every world and every stage in order and logs only the stages marked completed.
        for (int worldIndex = 0; worldIndex < worldProgressData.worlds.Length; worldIndex++)
        {
            for (int stageIndex = 0; stageIndex < worldProgressData.worlds[worldIndex].stages.Length; stageIndex++)
            {
                if (worldProgressData.worlds[worldIndex].stages[stageIndex].isCompleted)
                {
                    // Indexes start at zero, so worlds[0].stages[2] is logged as w1-s3.
                    string stageName = $"w{worldIndex + 1}-s{stageIndex + 1}";
                    Debug.Log("クリア済み: " + stageName);
                }
            }
        }
    }
}
