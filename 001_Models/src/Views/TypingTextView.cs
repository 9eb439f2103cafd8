/*
 * Shows a title and a romaji typing line whose characters are drawn in three fonts: already typed,
 * the current target and still to type. Other code calls EnqueueTypingTextDifference with title,
 * character or index changes. Every Update drains that queue, keeps the latest value of each kind,
 * and rebuilds the affected text at most once per frame. The font assets come from the
 * FontAssetsManager singleton in OnEnable, and the rich-text build reads them.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UniRx;
using Interfaces;
using Structs;

namespace Views
{
    /// <summary>
    /// キーボードで入力するタイピング用のテキスト
    /// </summary>
    public class TypingTextView : MonoBehaviour
    {
        /// <summary>
        /// タイトルを表示するためのテキスト
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI textMeshProTitle;
        /// <summary>
        /// 入力すべきローマ字の文字列を表示するためのテキスト
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI textMeshProCharacters;
        /// <summary>
        /// フォント情報
        /// </summary>
        private FontSettings fontAssets;
        /// <summary>
        /// タイトル
        /// </summary>
        private string _title;
        /// <summary>
        /// 入力すべきローマ字の文字
        /// </summary>
        private List<char> _characters = new List<char>();
        /// <summary>
        /// 入力すべきローマ字のインデックス
        /// </summary>
        private int _charactersIndex;
        /// <summary>
        /// 更新処理で実行するタイピングテキストの変更情報キュー
        /// </summary>
        private readonly Queue<ITypingTextDifference> _queueTypingTextDifferences =
            new Queue<ITypingTextDifference>();

        /// <summary>
        /// Refreshes fontAssets each time the component is enabled. Only a missing FontSettings
        /// ends the method early; a missing individual font is logged and the remaining checks
        /// still run.
        /// </summary>
        private void OnEnable()
        {
            fontAssets = FontAssetsManager.Instance.FontAssets;
            if (fontAssets == null)
            {
                Debug.LogError("FontAssets ScriptableObject is not assigned.");
                return;
            }
            if (fontAssets.fontUntyped == null)
            {
                Debug.LogError("FontUntyped is not assigned in FontAssets.");
            }
            if (fontAssets.fontTyped == null)
            {
                Debug.LogError("FontTyped is not assigned in FontAssets.");

            }
            if (fontAssets.fontCurrent == null)
            {
                Debug.LogError("FontCurrent is not assigned in FontAssets.");
            }
        }

        private void Awake()
        {
            // 更新処理でタイピングテキストの変更情報キューを処理
            this.UpdateAsObservable()
                .Subscribe(_ =>
                {
                    // The flags record which texts changed so that several queued differences in
                    // one frame lead to a single rebuild.
                    var isDifferenceTitle = false;
                    var isDifferenceCharacters = false;
                    // Empties the queue completely. A later difference of the same kind overwrites
                    // an earlier one, and an object of any other ITypingTextDifference type is
                    // dequeued and ignored. A character difference is copied into a new list, so
                    // changes to the source afterwards do not reach this view.
                    while (_queueTypingTextDifferences.Count > 0)
                    {
                        // 変更情報を取得
                        var typingTextDifference = _queueTypingTextDifferences.Dequeue();
                        // 変更点がタイトルの場合
                        if (typingTextDifference is TypingTextDifferenceTitle typingTextDifferenceTitle)
                        {
                            // タイトルが変更されたので、更新
                            _title = typingTextDifferenceTitle.title;
                            isDifferenceTitle = true;
                            continue;
                        }
                        // 変更点が入力すべきローマ字の文字列の場合
                        if (typingTextDifference is TypingTextDifferenceCharacters typingTextDifferenceCharacters)
                        {
                            // 入力すべきローマ字の文字列の文字が変更されたので、更新
                            _characters = new List<char>(typingTextDifferenceCharacters.characters);
                            isDifferenceCharacters = true;
                            continue;
                        }
                        // 変更点が入力すべきローマ字の文字列のインデックスの場合
                        if (typingTextDifference is TypingTextDifferenceCharactersIndex
                            typingTextDifferenceCharactersIndex)
                        {
                            // 入力すべきローマ字の文字列のインデックスが変更されたので、更新
                            _charactersIndex = typingTextDifferenceCharactersIndex.charactersIndex;
                            // An index change alone re-renders the character line, because the
                            // font boundaries move even when the letters stay the same.
                            isDifferenceCharacters = true;
                            continue;
                        }
                    }
                    if (isDifferenceTitle)
                    {
                        // タイトルをテキストとして反映
                        textMeshProTitle.text = _title;
                    }
                    if (isDifferenceCharacters)
                    {
                        // Builds TextMeshPro font tags. Characters before _charactersIndex stay in
                        // the typed font, the character at the index gets the current font, and
                        // everything after it gets the untyped font. Example for "kya" with index
                        // 1: <font="T">k</font><font="C">y</font><font="U">a</font>, where T, C
                        // and U stand for the asset names. An index outside the list leaves every
                        // character in the typed font.
                        var text = $"<font=\"{fontAssets.fontTyped.name}\">";
                        for (var i = 0; i < _characters.Count; i++)
                        {
                            if (i == _charactersIndex)
                            {
                                // 現在入力すべき文字の場合は現在入力すべきフォントを使用して表示
                                text += ($"</font><font=\"{fontAssets.fontCurrent.name}\">" +
                                         $"{_characters[i].ToString()}</font>" +
                                         $"<font=\"{fontAssets.fontUntyped.name}\">");
                            }
                            else
                            {
                                text += _characters[i].ToString();
                            }
                        }

                        text += "</font>";
                        // キーボードで入力するタイピング用のテキストの文字列をテキストとして反映
                        textMeshProCharacters.text = text;
                    }
                })
                .AddTo(gameObject);
        }

        /// <summary>
        /// タイピングテキストの変更情報を更新処理キューへ追加
        /// </summary>
        public void EnqueueTypingTextDifference(ITypingTextDifference typingTextDifference)
        {
            // Only queues the change, so callers may enqueue several changes at once; nothing on
            // screen changes until the next Update drains the queue.
            _queueTypingTextDifferences.Enqueue(typingTextDifference);
        }
    }
}
