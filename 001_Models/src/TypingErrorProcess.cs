/*
 * Listens for the miss limit being exceeded from VContainer's Initialize until Dispose. The
 * handler acts only when the selected difficulty's integer value is below 100, a range
 * GameInitializer never treats as a treasure floor; there it logs and reads that enemy's status.
 */
using VContainer;
using VContainer.Unity;
using Models;
using UniRx;
using UnityEngine;

public class TypingErrorProcess : IInitializable, System.IDisposable
{
    private readonly TypingErrorCountModel _typingErrorCountModel;
    private readonly PlayerStatusModel _playerStatusModel;
    private readonly EnemyStatusStoreModel _enemyStatusStoreModel;
    private readonly DifficultyData _difficultyData;
    private readonly CompositeDisposable _disposable = new CompositeDisposable();

    public TypingErrorProcess(TypingErrorCountModel typingErrorCountModel ,PlayerStatusModel playerStatusModel, EnemyStatusStoreModel enemyStatusStoreModel ,DifficultyData difficultyData)
    {
        _typingErrorCountModel = typingErrorCountModel;
        _playerStatusModel = playerStatusModel;
        _enemyStatusStoreModel = enemyStatusStoreModel;
        _difficultyData = difficultyData;
    }

    public void Initialize()
    {
        _typingErrorCountModel.ErrorLimitExceeded += OnErrorLimitExceeded;
        Debug.Log("TypingErrorProcess Initialized");
    }

    private void OnErrorLimitExceeded()
    {

        // For example, a difficulty value of 42 passes, while 105 does not.
        if ((int)_difficultyData.selectedDifficulty  < 100)
        {
            Debug.Log("Error Limit Exceeded");
            var status = _enemyStatusStoreModel.GetEnemyStatus(_difficultyData.selectedDifficulty);
        }

    }

    public void Dispose()
    {
        // Removes the handler Initialize added before disposing the composite.
        _typingErrorCountModel.ErrorLimitExceeded -= OnErrorLimitExceeded;
        _disposable.Dispose();
    }
}
