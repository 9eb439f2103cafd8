/*
 * Puts the shared DifficultyData back at stage floor 1, marked as the first floor, with zero
 * misses, ready for a new stage.
 */
using UnityEngine;

public class StageFloorInitializer : MonoBehaviour
{
    [SerializeField] private ActorData actorData; // Enemyのデータ型
    [SerializeField] private DifficultyData difficultyData;

    public void InitializeStageFloor(Enums.DifficultyLevel difficultyLevel)
    {
        // GameInitializer compares this counter with the enemy's stagefloor to decide whether the
        // stage continues.
        difficultyData.stagefloor = 1; 
        difficultyData.isFirstfloor = true;
        difficultyData.misscount = 0;
    }
}
