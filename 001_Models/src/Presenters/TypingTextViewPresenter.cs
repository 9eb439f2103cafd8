/*
 * Turns changes in the current typing text model into difference objects that the typing text view
 * queues. The title, character list and current index each have their own stream. Each stream is
 * mapped to its own difference type, and all three feed the same EnqueueTypingTextDifference call.
 * Every subscription goes into one CompositeDisposable, so Dispose stops them together.
 */
using Interfaces;
using Models;
using Structs;
using UniRx;
using VContainer;
using VContainer.Unity;
using Views;

namespace Presenters
{
    /// <summary>
    ///     タイピングする文章のUI表示処理を行う
    /// </summary>
    public class TypingTextViewPresenter : IInitializable, System.IDisposable
    {
        /// <summary>
        /// Shared by the three subscriptions made in Initialize.
        /// </summary>
        private readonly CompositeDisposable _compositeDisposable = new();
        private readonly CurrentTypingTextModel _typingTextModel;
        private readonly TypingTextView _typingTextView;

        [Inject]
        public TypingTextViewPresenter(CurrentTypingTextModel typingTextModel, TypingTextView typingTextView)
        {
            _typingTextModel = typingTextModel;
            _typingTextView = typingTextView;
        }

        public void Initialize()
        {
            //タイトル文字列が変わったら
            _typingTextModel.OnChangedTitle.Subscribe(title =>
            {
                //タイピング文章の差分情報を追加する
                _typingTextView.EnqueueTypingTextDifference(new TypingTextDifferenceTitle {title = title});
            }).AddTo(_compositeDisposable);

            //タイピング文章に含まれる文字リストが変わったら
            _typingTextModel.OnChangedCharacters.Subscribe(characters =>
            {
                // The characters are copied into a new list. The queued difference then keeps the
                // contents as they were when emitted, even if the source collection is changed
                // later.
                _typingTextView.EnqueueTypingTextDifference(new TypingTextDifferenceCharacters
                    {characters = new System.Collections.Generic.List<char>(characters)});
            }).AddTo(_compositeDisposable);

            // The position within the characters is sent as its own difference, so an index change
            // is queued without resending the title or the character list.
            _typingTextModel.OnChangedCharactersIndex.Subscribe(charactersIndex =>
            {
                _typingTextView.EnqueueTypingTextDifference(new TypingTextDifferenceCharactersIndex
                    {charactersIndex = charactersIndex});
            }).AddTo(_compositeDisposable);
        }

        /// <summary>
        /// Ends all three subscriptions at once.
        /// </summary>
        public void Dispose()
        {
            _compositeDisposable.Dispose();
        }
    }
}
