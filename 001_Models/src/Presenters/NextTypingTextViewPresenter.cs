/*
 * Forwards each new title from the next-text model to the next-text view, which queues it for
 * display. The constructor receives the model and view by injection, Initialize subscribes to the
 * title stream, and that subscription stays active until Dispose ends it.
 */
using Models;
using UniRx;
using VContainer;
using VContainer.Unity;
using Views;

namespace Presenters
{
    /// <summary>
    ///     次にタイピングする文章のUI表示処理を行う
    /// </summary>
    public class NextTypingTextViewPresenter : IInitializable, System.IDisposable
    {
        /// <summary>
        /// Holds the subscription made in Initialize so that Dispose can end it in a single call.
        /// </summary>
        private readonly CompositeDisposable _compositeDisposable = new();
        private readonly NextTypingTextModel _nextTypingTextModel;
        private readonly NextTypingTextView _nextTypingTextView;

        [Inject]
        public NextTypingTextViewPresenter(NextTypingTextModel nextTypingTextModel, NextTypingTextView nextTypingTextView)
        {
            _nextTypingTextModel = nextTypingTextModel;
            _nextTypingTextView = nextTypingTextView;
        }

        public void Initialize()
        {
            //タイトル文字列が変わったら
            _nextTypingTextModel.OnChangedTitle
                .Subscribe(title => {_nextTypingTextView.EnqueueTitle(title);}).AddTo(_compositeDisposable);
        }

        /// <summary>
        /// After this runs, later title changes no longer reach the view.
        /// </summary>
        public void Dispose()
        {
            _compositeDisposable.Dispose();
        }
    }
}
