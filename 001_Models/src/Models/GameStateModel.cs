/*
 * Holds the current GameStateName in a UniRx ReactiveProperty that starts at None.
 * ChangeGameStateName replaces the value and the GameStateName property reads it back.
 */
using Enums;
using UniRx;

namespace Models
{
    /// <summary>
    /// ゲームステートに関するモデル
    /// できることの状態変更とイベント発火
    /// </summary>
    public class GameStateModel
    {
        private readonly ReactiveProperty<GameStateName> _reactivePropertyGameStateName = new ReactiveProperty<GameStateName>(GameStateName.None);

        public GameStateName GameStateName => _reactivePropertyGameStateName.Value;

        public void ChangeGameStateName(GameStateName gameStateName)
        {
            _reactivePropertyGameStateName.Value = gameStateName;
        }
    }
}
