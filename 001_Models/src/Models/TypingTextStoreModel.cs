/*
 * Holds the typing texts for one difficulty, copied from WorldListBank into a collection, and
 * hands out random picks that avoid repeating a given text. LoadDifficulty replaces the whole set.
 * RandomTypingText compares against the text stored by SetCurrentTypingText, while
 * GetDifferentTypingText compares against the text passed in.
 */
using System;
using Enums;
using Structs;
using UniRx;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Models
{
    /// <summary>
    /// タイピングゲームで使用するテキストデータを管理するモデルクラス。
    /// </summary>
    public class TypingTextStoreModel
    {
        private readonly ReactiveCollection<TypingText> _reactiveCollectionTypingTexts = new ReactiveCollection<TypingText>();
        private WorldListBank _worldListBank;
        private TypingText _currentTypingText;
        /// <summary>
        /// コンストラクタで初期値を指定
        /// </summary>
        /// <param name="defaultDifficulty">初期難易度</param>

        public TypingTextStoreModel(WorldListBank worldListBank, DifficultyLevel defaultDifficulty)
        {
            _worldListBank = worldListBank;
            // Fills the collection here, so the random getters can be used right after
            // construction.
            LoadDifficulty(defaultDifficulty);
        }

        /// <summary>
        /// コレクションからランダムに選択した TypingText インスタンスを取得する
        /// </summary>
        public TypingText RandomTypingText
        {
            get
            {
                TypingText randomText;
                // 現在のテキストと異なるテキストが選ばれるまで再抽選
                do
                {
                    // Random.Range with int bounds excludes the upper bound, so every drawn index
                    // is in range. An empty collection gives index 0, and that throws.
                    randomText =
                        _reactiveCollectionTypingTexts[Random.Range(0, _reactiveCollectionTypingTexts.Count)];
                } while (_reactiveCollectionTypingTexts.Count > 1 && randomText.Equals(_currentTypingText));

                // 選ばれたテキスト(デバッグ用)
                Debug.Log("Selected Text: Title = " + randomText.title + ", Characters = " + randomText.hiragana);

                return randomText; // 選ばれたテキストを返す
            }
        }

        /// <summary>
        /// 新しく生成された TypingText インスタンスを保持するメソッド
        /// </summary>
        public void SetCurrentTypingText(TypingText typingText)
        {
            // Only RandomTypingText reads this; GetDifferentTypingText ignores it.
            _currentTypingText = typingText;
        }

        /// <summary>
        /// モデル内で参照できる難易度を変更する
        /// 要は、この難易度Modelのデータを変更する
        /// </summary>
        public void LoadDifficulty(DifficultyLevel difficulty)
        {
            // Cleared first so texts from the previous difficulty never remain; the stored current
            // text is kept.
            _reactiveCollectionTypingTexts.Clear();
            foreach (var textData in _worldListBank.GetDifficultyList(difficulty))
            {
                // titles maps to title and characters to hiragana.
                _reactiveCollectionTypingTexts.Add(new TypingText
                {
                    title = textData.titles,
                    hiragana = textData.characters,
                });
            }
        }

        public TypingText GetDifferentTypingText(TypingText currentText)
        {
            TypingText randomText;
            do
            {
                // With a single text the loop stops after one draw and can return the same text.
                randomText = _reactiveCollectionTypingTexts[Random.Range(0, _reactiveCollectionTypingTexts.Count)];
            } while (_reactiveCollectionTypingTexts.Count > 1 && randomText.Equals(currentText));

            return randomText;
        }
    }
}
