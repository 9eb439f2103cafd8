/*
 * Ends the run when the player dies. The death handler counts a game over, starts the failed
 * game-over panel with an argument of 2, and calls GameInitializer.StopAllProcesses to unhook the
 * floor's handlers and stop the timer.
 */
using System;
using UnityEngine;
using VContainer;
using VContainer.Unity;
using UniRx;
using Models;
using Views;

public class TypingGameController : IInitializable, IDisposable
{
    private readonly PlayerStatusModel _playerStatusModel;
    private readonly GameStateModel _gameStateModel;
    private readonly GameOverView _gameOverView;
    private GameInitializer _gameInitializer;
    private readonly ScoreRecordData _scoreRecordData;
    [Inject]
    public TypingGameController(PlayerStatusModel playerStatusModel, GameStateModel gameStateModel, GameOverView gameOverView, GameInitializer gameInitializer)
    {
        _playerStatusModel = playerStatusModel;
        _gameStateModel = gameStateModel;
        _gameOverView = gameOverView;
        _gameInitializer = gameInitializer;
        // The game-over count is kept on this instance, created here rather than injected like
        // GameInitializer's ScoreRecordData.
        _scoreRecordData = new ScoreRecordData();
    }

    public void Initialize()
    {
        // PlayerDied stays subscribed across floors, because StopAllProcesses does not touch it.
        _playerStatusModel.PlayerDied += OnPlayerDied;
    }

    private void OnPlayerDied()
    {
        Debug.Log("Player died. Ending typing game.");
        _scoreRecordData.totalGameOverCount++;
        Debug.Log($"totalGameOverCount incremented. New value: {_scoreRecordData.totalGameOverCount}");
        CoroutineRunner.Instance.StartCoroutine(_gameOverView.GameOverFailed(2));
        _gameInitializer.StopAllProcesses();
    }

    public void Dispose()
    {
        // Removes the death handler added in Initialize.
        _playerStatusModel.PlayerDied -= OnPlayerDied;
    }
}
