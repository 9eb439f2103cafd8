/*
 * Turns each detected key into typing progress while the game state is Typing. Initialize
 * subscribes to KeyDetector.OnCharacterDetected. Each character goes to
 * CurrentTypingTextModel.TypeCharacter, and the result decides which counter changes. When a text
 * is finished, the speed is calculated, measuring restarts, the preview text is promoted to the
 * current one, and a new random preview is drawn. Dispose detaches the subscription.
 */
using Enums;
using Models;
using UniRx;
using Views;
using VContainer;
using VContainer.Unity;

namespace Processes.Events
{
    /// <summary>
    /// キー入力を検知し、ゲーム状態に応じて処理を行うイベント処理クラス
    /// </summary>
    public class KeyDetectorEventProcess : IInitializable, System.IDisposable
    {
        #region DI

        private readonly ConvertHiraganaToRomanModel _convertHiraganaToRomanModel;
        private readonly CurrentTypingTextModel _currentTypingTextModel;
        private readonly GameStateModel _gameStateModel;
        private readonly NextTypingTextModel _nextTypingTextModel;
        private readonly TypingSpeedModel _typingSpeedModel;
        private readonly TypingTextStoreModel _typingTextStoreModel;
        private readonly TypingErrorCountModel _typingErrorCountModel;
        private readonly KeyDetector _keyDetector;
        /// <summary>
        /// Owns the key subscription, which is released in Dispose.
        /// </summary>
        private readonly CompositeDisposable _compositeDisposable = new CompositeDisposable();

        #endregion DI

        [Inject]
        public KeyDetectorEventProcess(ConvertHiraganaToRomanModel convertHiraganaToRomanModel, CurrentTypingTextModel currentTypingTextModel, GameStateModel gameStateModel, NextTypingTextModel nextTypingTextModel, TypingSpeedModel typingSpeedModel, TypingTextStoreModel typingTextStoreModel,TypingErrorCountModel typingErrorCountModel, KeyDetector keyDetector)
        {
            _convertHiraganaToRomanModel = convertHiraganaToRomanModel;
            _currentTypingTextModel = currentTypingTextModel;
            _gameStateModel = gameStateModel;
            _nextTypingTextModel = nextTypingTextModel;
            _typingSpeedModel = typingSpeedModel;
            _typingTextStoreModel = typingTextStoreModel;
            _typingErrorCountModel = typingErrorCountModel;
            _keyDetector = keyDetector;
        }

        /// <summary>
        /// Runs through IInitializable; it wires the key stream once.
        /// </summary>
        public void Initialize()
        {
            // KeyDetector raises this from its OnGUI, so the handler runs synchronously inside the
            // GUI event pass.
            _keyDetector.OnCharacterDetected.Subscribe(character =>
            {
                // In any other state, keys are dropped without touching the models.
                if (_gameStateModel.GameStateName == GameStateName.Typing)
                {
                    // The returned TypeResult picks which counter is updated below.
                    var typeResult = _currentTypingTextModel.TypeCharacter(character);//キー入力処理

                    switch (typeResult)
                    {
                        // None leaves every counter unchanged.
                        case TypeResult.None:
                            break;

                        // Only correct keys add to the type count, so the speed reflects accepted
                        // characters alone.
                        case TypeResult.Correct:
                            _typingSpeedModel.IncreaseTypeCount();//キー入力数増加
                            break;

                        // A wrong key adds an error but not a type count.
                        case TypeResult.Incorrect:
                            _typingErrorCountModel.IncrementErrorCount();//ミスタイプ
                            break;

                        // The key that finishes the text is counted first, so it is included in
                        // the speed figure.
                        case TypeResult.Finished:
                            _typingSpeedModel.IncreaseTypeCount();//キー入力数増加

                            // The speed is calculated before StartMeasure restarts the interval;
                            // in the reverse order, the finished text's timing would be lost.
                            _typingSpeedModel.CalculateTypingSpeed();
                            _typingSpeedModel.StartMeasure();//改めて計測開始

                            // The preview must be read here, before it is replaced at the end of
                            // this case. Otherwise the promoted text would be the fresh random one
                            // and not the one that was shown as next.
                            var nextTypingText = _nextTypingTextModel.TypingText;

                            _currentTypingTextModel.SetTitle(nextTypingText.title);
                            _currentTypingTextModel.SetCharacters(_convertHiraganaToRomanModel.ConvertHiraganaToRoman(new System.Collections.Generic.List<char>(nextTypingText.hiragana)));
                            // The index has to go back to the start, or typing would continue at
                            // the old position in the new characters.
                            _currentTypingTextModel.ResetCharactersIndex();//文字列表示インデックスを初期化
                            // Records the promoted text as current in the store.
                            _typingTextStoreModel.SetCurrentTypingText(nextTypingText);

                            // The error count restarts for every new text.
                            _typingErrorCountModel.ResetErrorCount();

                            // The new preview is drawn only after the old one has been promoted.
                            _nextTypingTextModel.SetTypingText(_typingTextStoreModel.RandomTypingText);
                            break;
                    }
                }
            }).AddTo(_compositeDisposable);
        }

        public void Dispose()
        {
            _compositeDisposable.Dispose();
        }
    }
}
