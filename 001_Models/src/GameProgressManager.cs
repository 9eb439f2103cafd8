/*
 * Computes an overall progress count at start, or whenever UpdateGameProgress is called, and
 * stores it in gameProgressData.
 */
using DG.Tweening;
using UnityEngine;

public class GameProgressManager : MonoBehaviour
{
    public WorldProgressData worldProgressData;
    public GameProgressData gameProgressData;

    void Start()
    {
        UpdateGameProgress();
    }

    public void UpdateGameProgress()
    {
        gameProgressData.totalProgress = CalculateTotalProgress();
        Debug.Log($"Game Progress Updated: {gameProgressData.totalProgress}");
    }

    private int CalculateTotalProgress()
    {
        // Counts one point per unlocked world plus one per completed stage inside unlocked worlds:
        // two unlocked worlds with 3 and 1 completed stages, plus a locked world with 5, give 2 +
        // 3 + 1 = 6.
        int totalProgress = 0;
        foreach (var world in worldProgressData.worlds)
        {
            if (world.isUnlocked)
            {
                totalProgress += 1; // ワールドが解放されているとカウント
                foreach (var stage in world.stages)
                {
                    if (stage.isCompleted)
                    {
                        totalProgress += 1; // ステージがクリアされているとカウント
                    }
                }
            }
        }
        return totalProgress;
    }
}
