/*
 * Starts a typing round when the start signal arrives. Initialize subscribes to
 * GameStarter.OnGameStart. On each signal, the handler checks the operating-system string and
 * records Windows or Mac in CurrentTypingTextModel. Only when one of them matched does it
 * continue: it fills the preview and current texts from TypingTextStoreModel, starts speed
 * measuring, switches the game state to Typing and runs GameInitializer. Dispose ends the
 * subscription.
 */
using Models;
using UniRx;
using Views;
using VContainer;
using VContainer.Unity;
using UnityEngine;
namespace Processes.Events
{
    /// <summary>
    /// ゲーム開始を制御するイベント処理クラス
    /// </summary>
    public class GameStarterEventProcess : IInitializable, System.IDisposable
    {
        #region DI

        private readonly ConvertHiraganaToRomanModel _convertHiraganaToRomanModel;
        private readonly CurrentTypingTextModel _currentTypingTextModel;
        private readonly GameStateModel _gameStateModel;
        private readonly TypingSpeedModel _typingSpeedModel;
        private readonly TypingTextStoreModel _typingTextStoreModel;
        private readonly NextTypingTextModel _nextTypingTextModel;
        private readonly GameStarter _gameStarter;
        private readonly GameInitializer _gameInitializer;
        /// <summary>
        /// Holds the OnGameStart subscription so that Dispose can detach it.
        /// </summary>
        private readonly CompositeDisposable _compositeDisposable = new CompositeDisposable();

        #endregion DI

        /// <summary>
        /// VContainer calls this constructor with the registered instances; it only stores them.
        /// </summary>
        [Inject]
        public GameStarterEventProcess(ConvertHiraganaToRomanModel convertHiraganaToRomanModel, CurrentTypingTextModel currentTypingTextModel, GameStateModel gameStateModel, NextTypingTextModel nextTypingTextModel, TypingSpeedModel typingSpeedModel, TypingTextStoreModel typingTextStoreModel, GameStarter gameStarter,GameInitializer gameInitializer)
        {
            _convertHiraganaToRomanModel = convertHiraganaToRomanModel;
            _currentTypingTextModel = currentTypingTextModel;
            _gameStateModel = gameStateModel;
            _nextTypingTextModel = nextTypingTextModel;
            _typingSpeedModel = typingSpeedModel;
            _typingTextStoreModel = typingTextStoreModel;
            _gameStarter = gameStarter;
            _gameInitializer = gameInitializer;
        }

        /// <summary>
        /// Called through IInitializable; without this call, start signals are never handled.
        /// </summary>
        public void Initialize()
        {
            // The emitted Unit carries no data; only the arrival of the signal matters.
            _gameStarter.OnGameStart.Subscribe(_ =>
            {
                // Stays false when the OS string names neither Windows nor Mac; the round then
                // does not start.
                var checkOperatingSystem = false;

                if (SystemInfo.operatingSystem.Contains("Windows"))
                {
                    _currentTypingTextModel.SetOperatingSystemName(Enums.OperatingSystemName.Windows);
                    checkOperatingSystem = true;//Windows
                    Debug.Log("Windows");
                }
                // This is a separate if rather than an else, so a string that contains both words
                // ends up recorded as Mac.
                if (SystemInfo.operatingSystem.Contains("Mac"))
                {
                    _currentTypingTextModel.SetOperatingSystemName(Enums.OperatingSystemName.Mac);
                    checkOperatingSystem = true;//Mac
                }

                // With an unrecognised OS the signal is ignored: no text is set and the state does
                // not change.
                if (checkOperatingSystem)//OSが対応していた時に実施
                {
                    // The preview text is taken from its own read of RandomTypingText.
                    _nextTypingTextModel.SetTypingText(_typingTextStoreModel.RandomTypingText);

                    // A second read supplies the text that is typed first, separate from the
                    // preview chosen just above.
                    var typingText = _typingTextStoreModel.RandomTypingText;
                    _currentTypingTextModel.SetTitle(typingText.title);
                    // The hiragana string is copied into a list of chars so the converter can
                    // build the romanised characters to type.
                    _currentTypingTextModel.SetCharacters(_convertHiraganaToRomanModel.ConvertHiraganaToRoman(new System.Collections.Generic.List<char>(typingText.hiragana)));

                    // Measuring starts before the state turns to Typing, so the first accepted key
                    // already falls inside the measured time.
                    _typingSpeedModel.StartMeasure();
                    _gameStateModel.ChangeGameStateName(Enums.GameStateName.Typing);
                    _gameInitializer.Initialize();
                }
            }).AddTo(_compositeDisposable);
        }

        public void Dispose()
        {
            _compositeDisposable.Dispose();
        }
    }
}
