/*
 * Wraps WorldProgressData with small entry points. UnlockWorld sets a world's flag after a bounds
 * check, CompleteStage forwards a world-stage key to the data object, and GetCurrentProgress
 * builds fresh lists of every world's unlock flag and of the current world's stage completion
 * flags.
 */
using System.Collections.Generic;
using UnityEngine;

public class WorldProgressManager : MonoBehaviour
{
    public WorldProgressData worldProgressData;
    public WorldMapUIManager worldMapUIManager;

    private void Update()
    {
    }

    // 盧땡世륜켬똑寧긴렀鍋썩驕렀鍋쾨랙俚륜눔
    public void UnlockWorld(int worldIndex)
    {
        // Indices are zero-based, while the log shows them one-based.
        if (worldIndex >= 0 && worldIndex < worldProgressData.worlds.Length)
        {
            worldProgressData.worlds[worldIndex].isUnlocked = true;
            Debug.Log($"World {worldIndex + 1} unlocked.");
        }
        else
        {
            Debug.LogError("Invalid world index specified.");
        }
    }

    // 盧땡世륜똑경굶밟썩驕렀-밟눼쉔
    public void CompleteStage(string worldStage)
    {
        worldProgressData.CompleteCurrentStage(worldStage);
    }

    // 삿혤돨품蕨錦똑寧픽景구슥꼇 Follow3DObjectUI 돨눈燎斡橄
    public (List<bool> currentWorldUnlock, List<bool> currentStageCopleted) GetCurrentProgress()
    {
        List<bool> currentWorldUnlock = new List<bool>();
        List<bool> currentStageCopleted = new List<bool>();

        // 삿혤뎠품렀鍋신격돨樂근돨땍燎
        foreach (var world in worldProgressData.worlds)
        {
            currentWorldUnlock.Add(world.isUnlocked);
        }

        // 삿혤뎠품렀鍋돨浬綾밟데角뤠供냥
        if (worldProgressData.currentWorldIndex >= 0 && worldProgressData.currentWorldIndex < worldProgressData.worlds.Length)
        {
            foreach (var stage in worldProgressData.worlds[worldProgressData.currentWorldIndex].stages)
            {
                currentStageCopleted.Add(stage.isCompleted);
            }
        }
        else
        {
            Debug.LogError("Invalid current world index.");
        }

        return (currentWorldUnlock, currentStageCopleted);
    }
}
