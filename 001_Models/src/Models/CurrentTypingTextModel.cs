using System;
using System.Collections.Generic;
using Enums;
using UniRx;

namespace Models
{
    // 現在タイピングしている文字の情報を扱うモデル
    public class CurrentTypingTextModel
    {
        private readonly ReactiveProperty<string> _reactivePropertyTitle = new ReactiveProperty<string>("");
        private readonly ReactiveProperty<IEnumerable<char>> _reactivePropertyCharacters = new ReactiveProperty<IEnumerable<char>>(new List<char>());
        private readonly ReactiveProperty<int> _reactivePropertyCharactersIndex = new ReactiveProperty<int>(0);
        private List<char> _characters = new List<char>();
        private OperatingSystemName _operatingSystemName = OperatingSystemName.None;

        public IObservable<string> OnChangedTitle => _reactivePropertyTitle;
        public IObservable<IEnumerable<char>> OnChangedCharacters => _reactivePropertyCharacters;
        public IObservable<int> OnChangedCharactersIndex => _reactivePropertyCharactersIndex;

        // 最後の文字が入力された時のイベント
        public event Action TextCompleted;

        public void SetTitle(string title)
        {
            _reactivePropertyTitle.Value = title;
        }

        public void SetCharacters(IEnumerable<char> characters)
        {
            // 自分用にコピーして保持する
            _characters = new List<char>(characters);
            _reactivePropertyCharacters.Value = _characters;
        }

        public void ResetCharactersIndex()
        {
            _reactivePropertyCharactersIndex.Value = 0;
        }

        public void SetOperatingSystemName(OperatingSystemName operatingSystemName)
        {
            _operatingSystemName = operatingSystemName;
        }

        /// <summary>
        /// 1文字入力する。対応OSが未設定、文字列を打ち終えた後、Backspace/Returnの時はNone
        /// </summary>
        public TypeResult TypeCharacter(char character)
        {
            var index = _reactivePropertyCharactersIndex.Value;
            // These checks run before the comparison. Once the text is finished, every key returns
            // None until the index is reset.
            if (_operatingSystemName == OperatingSystemName.None || index >= _characters.Count || character == '\b' || character == '\r')
            {
                return TypeResult.None;
            }

            // A wrong key leaves the index unchanged, so the same character is expected again.
            if (_characters[index] != character)
            {
                return TypeResult.Incorrect;
            }

            // The index moves before TextCompleted fires, so subscribers already see it equal to
            // Count. Example: for "ab", 'a' gives Correct at index 1, then 'b' gives Finished at
            // index 2.
            _reactivePropertyCharactersIndex.Value = index + 1;
            if (index + 1 < _characters.Count)
            {
                return TypeResult.Correct;
            }

            TextCompleted?.Invoke();
            return TypeResult.Finished;
        }
    }
}
