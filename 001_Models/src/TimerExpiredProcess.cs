/*
 * Listens for the timer's expiry from VContainer's Initialize until Dispose. The handler reads the
 * selected enemy's status only when the difficulty's integer value is below 100, a range
 * GameInitializer never treats as a treasure floor.
 */
using UnityEngine;
using VContainer;
using VContainer.Unity;
using Models;
using UniRx;

public class TimerExpiredProcess: IInitializable, System.IDisposable
{
    private readonly TimerModel _timerModel;
    private readonly PlayerStatusModel _playerStatusModel;
    private readonly EnemyStatusStoreModel _enemyStatusStoreModel;
    private readonly DifficultyData _difficultyData;
    private readonly CompositeDisposable _disposable = new CompositeDisposable();

    public TimerExpiredProcess(TimerModel timerModel ,PlayerStatusModel playerStatusModel, EnemyStatusStoreModel enemyStatusStoreModel ,DifficultyData difficultyData)
    {
        _timerModel = timerModel;
        _playerStatusModel = playerStatusModel;
        _enemyStatusStoreModel = enemyStatusStoreModel;
        _difficultyData = difficultyData;
    }

    public void Initialize()
    {
        _timerModel.TimerExpired += OnTimerExpired;
    }

    private void OnTimerExpired()
    {
        // For example, a difficulty value of 42 passes this check, while 105 does not.
        if ((int)_difficultyData.selectedDifficulty < 100)
        {
            var status = _enemyStatusStoreModel.GetEnemyStatus(_difficultyData.selectedDifficulty);
        }

    }

    public void Dispose()
    {
        // Removes the same method group that Initialize added, so the subscription is dropped.
        _timerModel.TimerExpired -= OnTimerExpired;
        _disposable.Dispose();
    }
}
