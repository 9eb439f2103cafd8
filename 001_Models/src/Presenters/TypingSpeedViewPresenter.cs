/*
 * Forwards each typing-speed value from the speed model to the speed panel view, which queues it
 * for display. The model and view arrive by injection, Initialize subscribes to the speed stream,
 * and Dispose ends that subscription.
 */
using Models;
using UniRx;
using VContainer;
using VContainer.Unity;
using Views;

namespace Presenters
{
    /// <summary>
    ///     タイピング速度のパネルの表示を管理するプレゼンタークラス
    /// </summary>
    public class TypingSpeedViewPresenter : IInitializable, System.IDisposable
    {
        /// <summary>
        /// Collects the subscription so it is released together when the presenter is disposed.
        /// </summary>
        private readonly CompositeDisposable _compositeDisposable = new();

        private readonly TypingSpeedModel _typingSpeedModel;
        private readonly TypingSpeedView _typingSpeedView;

        [Inject]
        public TypingSpeedViewPresenter(TypingSpeedModel typingSpeedModel, TypingSpeedView typingSpeedView)
        {
            _typingSpeedModel = typingSpeedModel;
            _typingSpeedView = typingSpeedView;
        }

        public void Initialize()
        {
            //タイピング速度が変わったらViewを更新する
            _typingSpeedModel.OnChangedTypingSpeed
                .Subscribe(typingSpeed=> {_typingSpeedView.EnqueueTypingSpeed(typingSpeed);}).AddTo(_compositeDisposable);
        }

        /// <summary>
        /// Ends the speed subscription, so the view stops receiving new values.
        /// </summary>
        public void Dispose()
        {
            _compositeDisposable.Dispose();
        }
    }
}
