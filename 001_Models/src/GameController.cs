/*
 * A scene component that receives the timer, player status, enemy status store and difficulty data
 * through VContainer field injection.
 */
using Models;
using UnityEngine;
using VContainer;

public class GameController : MonoBehaviour
{
    //デバッグ用
    [Inject]
    private TimerModel _timerModel;
    [Inject]
    private PlayerStatusModel _playerStatusModel;
    [Inject]
    private EnemyStatusStoreModel _enemyStatusStoreModel;
    [Inject]
    private DifficultyData _difficultyData;

    private void Start()
    {
    }
}
