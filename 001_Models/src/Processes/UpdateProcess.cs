/*
 * Advances the typing-speed and timer models by the frame's elapsed time through ITickable's Tick,
 * but only while the game state is Typing. In any other state neither model receives time, so both
 * stay as they are.
 */
using Models;
using VContainer;
using VContainer.Unity;

namespace Processes
{
    /// <summary>
    ///     毎フレーム、シーンアセットにアタッチされたオブジェクトや、表示されてるUIの数値を更新する
    /// </summary>
    public class UpdateProcess : ITickable
    {
        private readonly GameStateModel _gameStateModel;
        private readonly TimerModel _timerModel;
        private readonly TypingSpeedModel _typingSpeedModel;

        [Inject]
        public UpdateProcess(GameStateModel gameStateModel, TypingSpeedModel typingSpeedModel, TimerModel timerModel)
        {
            _gameStateModel = gameStateModel;
            _typingSpeedModel = typingSpeedModel;
            _timerModel = timerModel;
        }

        public void Tick()
        {
            // Time spent outside the Typing state is never added to either model.
            if (_gameStateModel.GameStateName == Enums.GameStateName.Typing)
            {
                // Both models receive the same deltaTime value, so the speed measurement and the
                // timer advance by equal amounts each frame.
                _typingSpeedModel.AddTime(UnityEngine.Time.deltaTime);
                _timerModel.UpdateTime(UnityEngine.Time.deltaTime);
            }
        }
    }
}
