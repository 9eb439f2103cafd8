/*
 * Holds the next text to type as two reactive strings, a title and its hiragana, both starting
 * empty. SetTypingText replaces both, and only title changes are exposed as an observable.
 */
using System;
using Structs;
using UniRx;

namespace Models
{
    // 次のタイピングする文字の情報を扱うモデル
    public class NextTypingTextModel
    {
        private readonly ReactiveProperty<string> _reactivePropertyTitle = new ReactiveProperty<string>("");
        private readonly ReactiveProperty<string> _reactivePropertyCharacters = new ReactiveProperty<string>("");
        public IObservable<string> OnChangedTitle => _reactivePropertyTitle;
        /// <summary>
        /// Each read builds a new TypingText from the current values.
        /// </summary>
        public TypingText TypingText => new TypingText { title = _reactivePropertyTitle.Value, hiragana = _reactivePropertyCharacters.Value };

        public void SetTypingText(TypingText typingText)
        {
            _reactivePropertyTitle.Value = typingText.title;
            _reactivePropertyCharacters.Value = typingText.hiragana;
        }
    }
}
