/*
 * Shows enemy HP as text and on a gauge, plus a floor counter, for the selected difficulty.
 * Everything is redrawn whenever EnemyStatusStoreModel raises OnEnemyStatusChanged. Difficulty
 * values below 100 are regular stages; at 100 or above both texts read "Treasure" and the gauge is
 * left untouched. Start draws once and then subscribes, and OnDestroy unsubscribes.
 */
using Structs;
using TMPro; // TextMeshProを使用するため
using UnityEngine;
using VContainer;

public class EnemyStatusView : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI enemyStatusText;
    [SerializeField] private GaugeController hpGaugeController;
    [SerializeField] private TextMeshProUGUI floorText;

    private Models.EnemyStatusStoreModel _enemyStatusStoreModel;
    private DifficultyData _difficultyData;

    [Inject]
    public void Construct(Models.EnemyStatusStoreModel enemyStatusStoreModel, DifficultyData difficultyData)
    {
        _enemyStatusStoreModel = enemyStatusStoreModel;
        _difficultyData = difficultyData;
    }

    private void Start()
    {
        UpdateEnemyStatus();

        UpdateStageFloor();

        _enemyStatusStoreModel.OnEnemyStatusChanged += OnEnemyStatusChanged;
    }

    private void OnDestroy()
    {
        _enemyStatusStoreModel.OnEnemyStatusChanged -= OnEnemyStatusChanged;
    }

    /// <summary>
    /// Reads the status back from the store for the selected difficulty rather than using an event
    /// argument, so the display always reflects the store.
    /// </summary>
    public void UpdateEnemyStatus()
    {

        if ((int)_difficultyData.selectedDifficulty < 100) {
            var enemyStatus = _enemyStatusStoreModel.GetEnemyStatus(_difficultyData.selectedDifficulty);
            enemyStatusText.text = $"HP: {enemyStatus.hp}/{enemyStatus.maxhp}";
            hpGaugeController.SetMaxHP(enemyStatus.maxhp);
            hpGaugeController.UpdateHP(enemyStatus.hp);
            UpdateStageFloor();
        }
        else
        {
            enemyStatusText.text = "Treasure";
        }
    }

    private void UpdateStageFloor()
    {
        if ((int)_difficultyData.selectedDifficulty < 100)
        { 
            
            // The maximum is the stagefloor field of the stored status; for example, floor 2 of 5
            // shows "F：2/5".
            int maxstagefloor = _enemyStatusStoreModel.GetEnemyStatus(_difficultyData.selectedDifficulty).stagefloor;
            int currentstagefloor = _difficultyData.stagefloor; // 現在の階層を_difficultyDataから取得
            floorText.text = $"F：{currentstagefloor}/{maxstagefloor}"; // 階層を更新
            Debug.Log("現在の階層:" + currentstagefloor + "/" + maxstagefloor);
        }
        else
        {
            floorText.text = "Treasure";
        }
    }

    private void OnEnemyStatusChanged(Structs.EnemyStatus enemyStatus)
    {
        // The gauge is first set from the event's hp, then set again from the store's value inside
        // UpdateEnemyStatus, so the store's value is what stays shown.
        hpGaugeController.UpdateHP(enemyStatus.hp);
        UpdateEnemyStatus();
        UpdateStageFloor();
    }
}
