using UnityEngine;

/// <summary>
/// ワールドとステージの解放・クリア状況
/// </summary>
[CreateAssetMenu(fileName = "WorldProgressData", menuName = "ScriptableObjects/WorldProgressData", order = 1)]
public class WorldProgressData : ScriptableObject
{
    [System.Serializable]
    public class StageProgress
    {
        public bool isUnlocked;
        public bool isCompleted;
    }

    [System.Serializable]
    public class WorldProgress
    {
        public bool isUnlocked;
        public StageProgress[] stages = new StageProgress[0];
    }

    public WorldProgress[] worlds = new WorldProgress[0];
    public int currentWorldIndex;

    /// <summary>
    /// Marks the stage named like "w1-s02" completed and unlocks the next stage, or the next world
    /// after its last stage. Invalid names are logged and ignored.
    /// </summary>
    public void CompleteCurrentStage(string worldStage)
    {
        // A string that cannot be parsed gives -1, -1, which the range check below rejects.
        var (worldIndex, stageIndex) = ParseWorldStage(worldStage);
        if (worldIndex < 0 || worldIndex >= worlds.Length)
        {
            Debug.LogError("Invalid world index specified.");
            return;
        }
        var stages = worlds[worldIndex].stages;
        if (stageIndex < 0 || stageIndex >= stages.Length)
        {
            Debug.LogError("Invalid stage index specified.");
            return;
        }

        currentWorldIndex = worldIndex;
        stages[stageIndex].isCompleted = true;
        if (stageIndex + 1 < stages.Length)
        {
            stages[stageIndex + 1].isUnlocked = true;
        }
        else if (worldIndex + 1 < worlds.Length)
        {
            worlds[worldIndex + 1].isUnlocked = true;
        }
        Debug.Log($"Stage {worldStage} completed.");
    }

    public (int worldIndex, int stageIndex) ParseWorldStage(string worldStage)
    {
        var parts = worldStage.Split('-');
        // Strips the first letter of each part, so "w2-s03" gives 2 and 3 and then 0-based 1 and
        // 2; it throws on null, and an empty part fails Substring.
        if (parts.Length == 2 &&
            int.TryParse(parts[0].Substring(1), out int worldIndex) &&
            int.TryParse(parts[1].Substring(1), out int stageIndex))
        {
            return (worldIndex - 1, stageIndex - 1);
        }
        else
        {
            Debug.LogError("Invalid world-stage format. Expected format is 'w-s'.");
            return (-1, -1);
        }
    }
}
