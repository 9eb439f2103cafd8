/*
 * Converts a sequence of hiragana characters into a romaji character sequence, one input character
 * per loop step, building the whole result before returning it. Each step looks only at the
 * current character and one character of lookahead. Combinations written with a small kana, such
 * as きゃ, are emitted in full by the larger kana in front of them. The small kana then emits
 * nothing on its own turn, so no index is ever skipped. A small っ emits only the consonant it
 * doubles, and the following kana then adds its own syllable. Spellings follow single forms such
 * as si, ti, tu, hu, zi and di, and a syllabic ん before a vowel, a な/や row kana, another ん or the
 * end of input is doubled to "nn".
 */
using System.Collections.Generic;

namespace Models
{
    /// <summary>
    /// ひらがなをローマ字に変換するモデル
    /// </summary>
    public class ConvertHiraganaToRomanModel
    {
        /// <summary>
        /// ひらがなをローマ字へ変換
        /// </summary>
        public IEnumerable<char> ConvertHiraganaToRoman(IReadOnlyList<char> hiragana)
        {
            // Collects the output eagerly; the method returns this same List as IEnumerable<char>,
            // so the caller gets a finished sequence rather than a lazy one. An empty input list
            // leaves it empty, while a null list throws as soon as Count is read in the loop
            // condition.
            var listRoman = new List<char>();

            // Advances exactly one input character per iteration and never jumps ahead. Combined
            // syllables therefore work only because the small kana that completes them is listed
            // as silent below. Reordering or removing those silent cases would make each
            // combination print its small kana a second time.
            for (var indexHiragana = 0; indexHiragana < hiragana.Count; indexHiragana++)
            {
                // 「indexHiragana」の次のひらがなを、「indexHiragana + 1」が範囲外なら'@'で代用（英数字）
                var hiraganaNext =
                    indexHiragana < hiragana.Count - 1
                        ? hiragana[indexHiragana + 1]
                        : '@';

                // Has no default branch, so any character without a case (katakana, kanji, Latin
                // letters, digits, ゔ and similar) adds nothing to the output and does not stop the
                // loop. The character still counts as hiraganaNext for the step before it, so it
                // affects how that step is spelled.
                switch (hiragana[indexHiragana])
                {
                    // ////
                    // 特殊文字
                    // ////
                    // Unicodeの補助記号が含まれている「U+3000~U+303F」は「、」「。」以外を特別処理で全て無視
                    case '\u3000':
                    // Together with U+3000 above, these cases cover U+3000 and U+3003 through
                    // U+303F, leaving U+3001 「、」 and U+3002 「。」 out of the range. Those two reach
                    // their own cases at the end of the switch and become ',' and '.'.
                    case '\u3003':
                    case '\u3004':
                    case '\u3005':
                    case '\u3006':
                    case '\u3007':
                    case '\u3008':
                    case '\u3009':
                    case '\u300a':
                    case '\u300b':
                    case '\u300c':
                    case '\u300d':
                    case '\u300e':
                    case '\u300f':
                    case '\u3010':
                    case '\u3011':
                    case '\u3012':
                    case '\u3013':
                    case '\u3014':
                    case '\u3015':
                    case '\u3016':
                    case '\u3017':
                    case '\u3018':
                    case '\u3019':
                    case '\u301a':
                    case '\u301b':
                    case '\u301c':
                    case '\u301d':
                    case '\u301e':
                    case '\u301f':
                    case '\u3020':
                    case '\u3021':
                    case '\u3022':
                    case '\u3023':
                    case '\u3024':
                    case '\u3025':
                    case '\u3026':
                    case '\u3027':
                    case '\u3028':
                    case '\u3029':
                    case '\u302a':
                    case '\u302b':
                    case '\u302c':
                    case '\u302d':
                    case '\u302e':
                    case '\u302f':
                    case '\u3030':
                    case '\u3031':
                    case '\u3032':
                    case '\u3033':
                    case '\u3034':
                    case '\u3035':
                    case '\u3036':
                    case '\u3037':
                    case '\u3038':
                    case '\u3039':
                    case '\u303a':
                    case '\u303b':
                    case '\u303c':
                    case '\u303d':
                    case '\u303e':
                    case '\u303f':
                    // Unicodeのひらがな部分「U+3041~U+3096」の内小文字を、特別処理で全て無視
                    // 1文字目の小文字は無視
                    case '\u3041':
                    // Besides ぁ, these cases cover ぃぅぇぉ, ゃゅょ and ゎ, and also U+3090 and U+3091.
                    // Each of them emits nothing when it is the current character. The kana before
                    // it has already read it as hiraganaNext and written the whole combination.
                    // For example, with input きゃ, き outputs "kya" and ゃ then outputs nothing. A
                    // small kana that the preceding case does not handle, as in かぁ, is simply
                    // dropped, giving "ka".
                    case '\u3043':
                    case '\u3045':
                    case '\u3047':
                    case '\u3049':
                    case '\u3083':
                    case '\u3085':
                    case '\u3087':
                    case '\u308e':
                    case '\u3090':
                    case '\u3091':
                        // Emits nothing and moves on. The result is the same as for a character
                        // that has no case at all, so this list only documents which characters
                        // are skipped.
                        break;
                    // ////
                    // ひらがな
                    // ////
                    // Unicodeのひらがな部分「U+3041~U+3096」の内小文字以外の大文字を、else処理（1文字目以外小文字を無視する）で出力
                    // 1文字目以外の小文字は、if文でhiraganaNextをチェックして加えたりする
                    // 「う」
                    case 'う':
                        // う combines with a following small ぁぃぇぉ into "wh" plus that vowel, so うぃ
                        // becomes "whi". A following ぅ is not among them, so うぅ yields "u" and the
                        // ぅ is skipped silently. At the end of input the next character is '@',
                        // which lands in the default branch.
                        switch (hiraganaNext)
                        {
                            // 例外「う＋ぁ->wha」等と変換されるべき
                            case 'ぁ':
                                listRoman.Add('w');
                                listRoman.Add('h');
                                listRoman.Add('a');
                                break;
                            case 'ぃ':
                                listRoman.Add('w');
                                listRoman.Add('h');
                                listRoman.Add('i');
                                break;
                            case 'ぇ':
                                listRoman.Add('w');
                                listRoman.Add('h');
                                listRoman.Add('e');
                                break;
                            case 'ぉ':
                                listRoman.Add('w');
                                listRoman.Add('h');
                                listRoman.Add('o');
                                break;
                            default:
                                listRoman.Add('u');
                                break;
                        }

                        break;
                    // 「つ」以外に「ぁぃぅぇぉ」が組み合わされ存在する文字
                    // 「と」
                    case 'と':
                        // と takes all five small vowels (ぁぃぅぇぉ), giving "tw" plus the vowel; for
                        // example, とぅ becomes "twu". Any other next character, including the '@'
                        // end marker, gives the plain "to".
                        switch (hiraganaNext)
                        {
                            // 例外「と＋ぁ->twa」等と変換されるべき
                            case 'ぁ':
                                listRoman.Add('t');
                                listRoman.Add('w');
                                listRoman.Add('a');
                                break;
                            case 'ぃ':
                                listRoman.Add('t');
                                listRoman.Add('w');
                                listRoman.Add('i');
                                break;
                            case 'ぅ':
                                listRoman.Add('t');
                                listRoman.Add('w');
                                listRoman.Add('u');
                                break;
                            case 'ぇ':
                                listRoman.Add('t');
                                listRoman.Add('w');
                                listRoman.Add('e');
                                break;
                            case 'ぉ':
                                listRoman.Add('t');
                                listRoman.Add('w');
                                listRoman.Add('o');
                                break;
                            default:
                                listRoman.Add('t');
                                listRoman.Add('o');
                                break;
                        }

                        break;
                    // 「き」「し」「ち」「て」「に」「ひ」「み」「り」「ぎ」「じ」「ぢ」「で」「び」「ぴ」
                    // 上記を組み合わせて「ぁぃぅぇぉゃゅょ」の何かが存在する
                    case 'き':
                        // A following ゃ, ゅ or ょ, or a small ぇ, turns き into "ky" plus the vowel.
                        // Anything else, including a small ぃ, falls back to "ki" and the small
                        // kana is dropped. Traced example: きょう gives "kyo" at き, nothing at ょ, and
                        // "u" at う (whose next is '@'), so the result is "kyou".
                        switch (hiraganaNext)
                        {
                            // 例外「き＋ぃ」等
                            case 'ゃ':
                                listRoman.Add('k');
                                listRoman.Add('y');
                                listRoman.Add('a');
                                break;
                            case 'ゅ':
                                listRoman.Add('k');
                                listRoman.Add('y');
                                listRoman.Add('u');
                                break;
                            case 'ぇ':
                                listRoman.Add('k');
                                listRoman.Add('y');
                                listRoman.Add('e');
                                break;
                            case 'ょ':
                                listRoman.Add('k');
                                listRoman.Add('y');
                                listRoman.Add('o');
                                break;
                            default:
                                listRoman.Add('k');
                                listRoman.Add('i');
                                break;
                        }

                        break;
                    case 'し':
                        // Uses the same pattern as き, with "sy" for the combinations and "si"
                        // alone, not "sh" spellings. For example, しゃしん gives "sya", then nothing
                        // for ゃ, then "si" because the next character is ん, then "nn" for the
                        // final ん, making "syasinn".
                        switch (hiraganaNext)
                        {
                            // 例外「し＋ぃ」
                            case 'ゃ':
                                listRoman.Add('s');
                                listRoman.Add('y');
                                listRoman.Add('a');
                                break;
                            case 'ゅ':
                                listRoman.Add('s');
                                listRoman.Add('y');
                                listRoman.Add('u');
                                break;
                            case 'ぇ':
                                listRoman.Add('s');
                                listRoman.Add('y');
                                listRoman.Add('e');
                                break;
                            case 'ょ':
                                listRoman.Add('s');
                                listRoman.Add('y');
                                listRoman.Add('o');
                                break;
                            default:
                                listRoman.Add('s');
                                listRoman.Add('i');
                                break;
                        }

                        break;
                    case 'ち':
                        // Produces "ty" combinations and plain "ti". Traced example ちょっと: ち sees ょ
                        // and emits "tyo", ょ emits nothing, っ sees と and emits "t", and と emits
                        // "to", giving "tyotto".
                        switch (hiraganaNext)
                        {
                            // 例外「ち＋ぃ」
                            case 'ゃ':
                                listRoman.Add('t');
                                listRoman.Add('y');
                                listRoman.Add('a');
                                break;
                            case 'ゅ':
                                listRoman.Add('t');
                                listRoman.Add('y');
                                listRoman.Add('u');
                                break;
                            case 'ぇ':
                                listRoman.Add('t');
                                listRoman.Add('y');
                                listRoman.Add('e');
                                break;
                            case 'ょ':
                                listRoman.Add('t');
                                listRoman.Add('y');
                                listRoman.Add('o');
                                break;
                            default:
                                listRoman.Add('t');
                                listRoman.Add('i');
                                break;
                        }

                        break;
                    case 'て':
                        // Unlike the other い-column kana, て maps ゃ, ぃ, ゅ, ぇ and ょ to "th" plus the
                        // vowel, so てぃ is "thi" and てゅ is "thu". A small ぁ or ぉ is not handled
                        // here, so てぁ yields "te" and drops the ぁ.
                        switch (hiraganaNext)
                        {
                            case 'ゃ':
                                listRoman.Add('t');
                                listRoman.Add('h');
                                listRoman.Add('a');
                                break;
                            case 'ぃ':
                                listRoman.Add('t');
                                listRoman.Add('h');
                                listRoman.Add('i');
                                break;
                            case 'ゅ':
                                listRoman.Add('t');
                                listRoman.Add('h');
                                listRoman.Add('u');
                                break;
                            case 'ぇ':
                                listRoman.Add('t');
                                listRoman.Add('h');
                                listRoman.Add('e');
                                break;
                            case 'ょ':
                                listRoman.Add('t');
                                listRoman.Add('h');
                                listRoman.Add('o');
                                break;
                            default:
                                listRoman.Add('t');
                                listRoman.Add('e');
                                break;
                        }

                        break;
                    case 'つ':
                        // A small ぁぃぇぉ gives "ts" plus the vowel, for example つぁ becomes "tsa".
                        // Every other next character, including a small ぅ and the end marker,
                        // gives the plain "tu".
                        switch (hiraganaNext)
                        {
                            // 例外「つ＋ぁ」等
                            case 'ぁ':
                                listRoman.Add('t');
                                listRoman.Add('s');
                                listRoman.Add('a');
                                break;
                            case 'ぃ':
                                listRoman.Add('t');
                                listRoman.Add('s');
                                listRoman.Add('i');
                                break;
                            case 'ぇ':
                                listRoman.Add('t');
                                listRoman.Add('s');
                                listRoman.Add('e');
                                break;
                            case 'ぉ':
                                listRoman.Add('t');
                                listRoman.Add('s');
                                listRoman.Add('o');
                                break;
                            // つ＋う等
                            default:
                                listRoman.Add('t');
                                listRoman.Add('u');
                                break;
                        }

                        break;
                    case 'に':
                        // Handles ゃゅょ and a small ぇ as "ny" plus the vowel, so にゃ becomes "nya".
                        // Otherwise it emits "ni". The ん doubling rule checks only the character
                        // after ん, so にん is spelled "ni" followed by ん's own output.
                        switch (hiraganaNext)
                        {
                            // 例外「に＋ぃ」等
                            case 'ゃ':
                                listRoman.Add('n');
                                listRoman.Add('y');
                                listRoman.Add('a');
                                break;
                            case 'ゅ':
                                listRoman.Add('n');
                                listRoman.Add('y');
                                listRoman.Add('u');
                                break;
                            case 'ぇ':
                                listRoman.Add('n');
                                listRoman.Add('y');
                                listRoman.Add('e');
                                break;
                            case 'ょ':
                                listRoman.Add('n');
                                listRoman.Add('y');
                                listRoman.Add('o');
                                break;
                            // に＋あ等
                            default:
                                listRoman.Add('n');
                                listRoman.Add('i');
                                break;
                        }

                        break;
                    case 'ひ':
                        // Handles the same four small kana as "hy" combinations, for example ひょ
                        // becomes "hyo"; any other next character gives "hi".
                        switch (hiraganaNext)
                        {
                            // 例外「ひ＋ぃ」等
                            case 'ゃ':
                                listRoman.Add('h');
                                listRoman.Add('y');
                                listRoman.Add('a');
                                break;
                            case 'ゅ':
                                listRoman.Add('h');
                                listRoman.Add('y');
                                listRoman.Add('u');
                                break;
                            case 'ぇ':
                                listRoman.Add('h');
                                listRoman.Add('y');
                                listRoman.Add('e');
                                break;
                            case 'ょ':
                                listRoman.Add('h');
                                listRoman.Add('y');
                                listRoman.Add('o');
                                break;
                            // ひ＋ら等
                            default:
                                listRoman.Add('h');
                                listRoman.Add('i');
                                break;
                        }

                        break;
                    // 「ふ」が「ぁぃぇぉ」の何かと組み合わされた文字も存在する
                    case 'ふ':
                        // A following small ぁぃぇぉ switches to the two-letter "f" forms; for
                        // example, ふぁん traces to "fa", nothing for ぁ, then "nn" for the final ん,
                        // giving "fann". Otherwise the consonant stays "h", so ふ alone is "hu".
                        // The っ case below repeats this f/h choice when it doubles a ふ.
                        switch (hiraganaNext)
                        {
                            // 例外「ふ＋ぁ」等
                            case 'ぁ':
                                listRoman.Add('f');
                                listRoman.Add('a');
                                break;
                            case 'ぃ':
                                listRoman.Add('f');
                                listRoman.Add('i');
                                break;
                            case 'ぇ':
                                listRoman.Add('f');
                                listRoman.Add('e');
                                break;
                            case 'ぉ':
                                listRoman.Add('f');
                                listRoman.Add('o');
                                break;
                            // ふ＋う等
                            default:
                                listRoman.Add('h');
                                listRoman.Add('u');
                                break;
                        }

                        break;
                    case 'み':
                        // Uses the same lookahead set as き, giving "my" combinations or plain
                        // "mi".
                        switch (hiraganaNext)
                        {
                            // 例外「み＋ぃ」等
                            case 'ゃ':
                                listRoman.Add('m');
                                listRoman.Add('y');
                                listRoman.Add('a');
                                break;
                            case 'ゅ':
                                listRoman.Add('m');
                                listRoman.Add('y');
                                listRoman.Add('u');
                                break;
                            case 'ぇ':
                                listRoman.Add('m');
                                listRoman.Add('y');
                                listRoman.Add('e');
                                break;
                            case 'ょ':
                                listRoman.Add('m');
                                listRoman.Add('y');
                                listRoman.Add('o');
                                break;
                            default:
                                listRoman.Add('m');
                                listRoman.Add('i');
                                break;
                        }

                        break;
                    case 'り':
                        // Handles ゃゅょ and a small ぇ as "ry" plus the vowel, for example りょ becomes
                        // "ryo"; otherwise it emits "ri".
                        switch (hiraganaNext)
                        {
                            // 例外「り＋ぃ」等
                            case 'ゃ':
                                listRoman.Add('r');
                                listRoman.Add('y');
                                listRoman.Add('a');
                                break;
                            case 'ゅ':
                                listRoman.Add('r');
                                listRoman.Add('y');
                                listRoman.Add('u');
                                break;
                            case 'ぇ':
                                listRoman.Add('r');
                                listRoman.Add('y');
                                listRoman.Add('e');
                                break;
                            case 'ょ':
                                listRoman.Add('r');
                                listRoman.Add('y');
                                listRoman.Add('o');
                                break;
                            default:
                                listRoman.Add('r');
                                listRoman.Add('i');
                                break;
                        }

                        break;
                    case 'ぎ':
                        // Voiced form of the き pattern: "gy" plus the vowel for ゃゅょ and a small ぇ,
                        // else "gi".
                        switch (hiraganaNext)
                        {
                            // 例外「ぎ＋ぃ」等
                            case 'ゃ':
                                listRoman.Add('g');
                                listRoman.Add('y');
                                listRoman.Add('a');
                                break;
                            case 'ゅ':
                                listRoman.Add('g');
                                listRoman.Add('y');
                                listRoman.Add('u');
                                break;
                            case 'ぇ':
                                listRoman.Add('g');
                                listRoman.Add('y');
                                listRoman.Add('e');
                                break;
                            case 'ょ':
                                listRoman.Add('g');
                                listRoman.Add('y');
                                listRoman.Add('o');
                                break;
                            default:
                                listRoman.Add('g');
                                listRoman.Add('i');
                                break;
                        }

                        break;
                    case 'じ':
                        // じ is spelled with "z": "zya", "zyu", "zye", "zyo", or "zi" on its own.
                        // For example, じゅう traces to "zyu" followed by "u", giving "zyuu".
                        switch (hiraganaNext)
                        {
                            // 例外「じ＋ぃ」等
                            case 'ゃ':
                                listRoman.Add('z');
                                listRoman.Add('y');
                                listRoman.Add('a');
                                break;
                            case 'ゅ':
                                listRoman.Add('z');
                                listRoman.Add('y');
                                listRoman.Add('u');
                                break;
                            case 'ぇ':
                                listRoman.Add('z');
                                listRoman.Add('y');
                                listRoman.Add('e');
                                break;
                            case 'ょ':
                                listRoman.Add('z');
                                listRoman.Add('y');
                                listRoman.Add('o');
                                break;
                            default:
                                listRoman.Add('z');
                                listRoman.Add('i');
                                break;
                        }

                        break;
                    case 'ぢ':
                        // ぢ uses "d": "dya", "dyu", "dye", "dyo", or "di" on its own, which keeps
                        // it distinct from じ in the output.
                        switch (hiraganaNext)
                        {
                            // 例外「ぢ＋ぃ」等
                            case 'ゃ':
                                listRoman.Add('d');
                                listRoman.Add('y');
                                listRoman.Add('a');
                                break;
                            case 'ゅ':
                                listRoman.Add('d');
                                listRoman.Add('y');
                                listRoman.Add('u');
                                break;
                            case 'ぇ':
                                listRoman.Add('d');
                                listRoman.Add('y');
                                listRoman.Add('e');
                                break;
                            case 'ょ':
                                listRoman.Add('d');
                                listRoman.Add('y');
                                listRoman.Add('o');
                                break;
                            default:
                                listRoman.Add('d');
                                listRoman.Add('i');
                                break;
                        }

                        break;
                    case 'づ':
                        // Reads no lookahead, so a small kana after づ is never combined and is
                        // simply dropped; づぁ yields "du".
                        listRoman.Add('d');
                        listRoman.Add('u');
                        break;
                    case 'で':
                        // Like て, this accepts ゃぃゅぇょ and maps them to "dh" plus the vowel, for
                        // example でぃ becomes "dhi". Otherwise it emits "de".
                        switch (hiraganaNext)
                        {
                            // 例外「で＋ぁ」等
                            case 'ゃ':
                                listRoman.Add('d');
                                listRoman.Add('h');
                                listRoman.Add('a');
                                break;
                            case 'ぃ':
                                listRoman.Add('d');
                                listRoman.Add('h');
                                listRoman.Add('i');
                                break;
                            case 'ゅ':
                                listRoman.Add('d');
                                listRoman.Add('h');
                                listRoman.Add('u');
                                break;
                            case 'ぇ':
                                listRoman.Add('d');
                                listRoman.Add('h');
                                listRoman.Add('e');
                                break;
                            case 'ょ':
                                listRoman.Add('d');
                                listRoman.Add('h');
                                listRoman.Add('o');
                                break;
                            default:
                                listRoman.Add('d');
                                listRoman.Add('e');
                                break;
                        }

                        break;
                    case 'ど':
                        // Mirrors と with all five small vowels giving "dw" plus the vowel, for
                        // example どぅ becomes "dwu"; otherwise it emits "do".
                        switch (hiraganaNext)
                        {
                            // 例外「ど＋ぁ」等
                            case 'ぁ':
                                listRoman.Add('d');
                                listRoman.Add('w');
                                listRoman.Add('a');
                                break;
                            case 'ぃ':
                                listRoman.Add('d');
                                listRoman.Add('w');
                                listRoman.Add('i');
                                break;
                            case 'ぅ':
                                listRoman.Add('d');
                                listRoman.Add('w');
                                listRoman.Add('u');
                                break;
                            case 'ぇ':
                                listRoman.Add('d');
                                listRoman.Add('w');
                                listRoman.Add('e');
                                break;
                            case 'ぉ':
                                listRoman.Add('d');
                                listRoman.Add('w');
                                listRoman.Add('o');
                                break;
                            default:
                                listRoman.Add('d');
                                listRoman.Add('o');
                                break;
                        }

                        break;
                    case 'び':
                        // Handles ゃゅょ and a small ぇ as "by" combinations; otherwise it emits "bi".
                        switch (hiraganaNext)
                        {
                            // 例外「び＋ぃ」等
                            case 'ゃ':
                                listRoman.Add('b');
                                listRoman.Add('y');
                                listRoman.Add('a');
                                break;
                            case 'ゅ':
                                listRoman.Add('b');
                                listRoman.Add('y');
                                listRoman.Add('u');
                                break;
                            case 'ぇ':
                                listRoman.Add('b');
                                listRoman.Add('y');
                                listRoman.Add('e');
                                break;
                            case 'ょ':
                                listRoman.Add('b');
                                listRoman.Add('y');
                                listRoman.Add('o');
                                break;
                            default:
                                listRoman.Add('b');
                                listRoman.Add('i');
                                break;
                        }

                        break;
                    case 'ぴ':
                        // Handles ゃゅょ and a small ぇ as "py" combinations; otherwise it emits "pi".
                        switch (hiraganaNext)
                        {
                            // 例外「ぴ＋ぃ」等
                            case 'ゃ':
                                listRoman.Add('p');
                                listRoman.Add('y');
                                listRoman.Add('a');
                                break;
                            case 'ゅ':
                                listRoman.Add('p');
                                listRoman.Add('y');
                                listRoman.Add('u');
                                break;
                            case 'ぇ':
                                listRoman.Add('p');
                                listRoman.Add('y');
                                listRoman.Add('e');
                                break;
                            case 'ょ':
                                listRoman.Add('p');
                                listRoman.Add('y');
                                listRoman.Add('o');
                                break;
                            default:
                                listRoman.Add('p');
                                listRoman.Add('i');
                                break;
                        }

                        break;
                    // 小文字「っ」は他の五十音図と組み合わせて表現
                    case 'っ':
                        // Emits only the first letter of the following syllable. The next loop
                        // step then writes that syllable in full, so the consonant appears twice.
                        // Traced example かった: か gives "ka", っ sees た and gives "t", and た gives
                        // "ta", making "katta".
                        switch (hiraganaNext)
                        {
                            // 「っ＋か」等
                            case 'か':
                            case 'き':
                            case 'く':
                            case 'け':
                            case 'こ':
                                listRoman.Add('k');
                                break;
                            case 'さ':
                            // Every さ-row kana doubles with 's', matching the "si" spelling used
                            // for し, so っし becomes "ssi" and っさ becomes "ssa".
                            case 'し':
                            case 'す':
                            case 'せ':
                            case 'そ':
                                listRoman.Add('s');
                                break;
                            case 'た':
                            case 'ち':
                            case 'つ':
                            case 'て':
                            case 'と':
                                // Every た-row kana doubles with 't', so っち becomes "tti" and っつ
                                // becomes "ttu". This matches the "ti" and "tu" spellings used
                                // above.
                                listRoman.Add('t');
                                break;
                            case 'は':
                            case 'ひ':
                            case 'ふ':
                            case 'へ':
                            case 'ほ':
                                // Chooses 'f' only when the next kana is ふ and the character two
                                // positions ahead is a small ぁぃぇぉ, so that the doubled letter
                                // matches ふ's "f" form. The index + 2 < Count check keeps that
                                // second lookahead inside the list. Examples: っふぁ gives 'f' then
                                // "fa", making "ffa", and っふ alone gives 'h' then "hu", making
                                // "hhu".
                                listRoman.Add(hiraganaNext == 'ふ' && indexHiragana + 2 < hiragana.Count && "ぁぃぇぉ".IndexOf(hiragana[indexHiragana + 2]) >= 0 ? 'f' : 'h');
                                break;
                            case 'ま':
                            case 'み':
                            case 'む':
                            case 'め':
                            case 'も':
                                listRoman.Add('m');
                                break;
                            case 'や':
                            case 'ゆ':
                            case 'よ':
                                // Only the full-size や, ゆ and よ are listed. A small ゃゅょ after っ
                                // falls to the default "xtu" instead. っよ gives "y" then "yo",
                                // making "yyo".
                                listRoman.Add('y');
                                break;
                            // 「っ＋が」等
                            case 'が':
                            case 'ぎ':
                            case 'ぐ':
                            case 'げ':
                            case 'ご':
                                listRoman.Add('g');
                                break;
                            case 'ざ':
                            case 'じ':
                            case 'ず':
                            case 'ぜ':
                            case 'ぞ':
                                listRoman.Add('z');
                                break;
                            case 'だ':
                            case 'ぢ':
                            case 'づ':
                            case 'で':
                            case 'ど':
                                // Covers だ, ぢ, づ, で and ど; each of them spells with "d", so っで
                                // becomes "dde".
                                listRoman.Add('d');
                                break;
                            case 'ば':
                            case 'び':
                            case 'ぶ':
                            case 'べ':
                            case 'ぼ':
                                // Covers the ば row; each kana there spells with "b", for example
                                // っぶ becomes "bbu".
                                listRoman.Add('b');
                                break;
                            case 'ぱ':
                            case 'ぴ':
                            case 'ぷ':
                            case 'ぺ':
                            case 'ぽ':
                                listRoman.Add('p');
                                break;
                            default:
                                // Used when the next character has no consonant listed above. This
                                // covers vowels, the な, ら and わ rows, ん, ー, punctuation, small
                                // kana and the '@' end marker. It writes っ standalone as "xtu", so
                                // "あっ" gives "axtu" and っら gives "xtu" followed by "ra".
                                listRoman.Add('x');
                                listRoman.Add('t');
                                listRoman.Add('u');
                                break;
                        }

                        break;
                    // ////
                    // ひらがな
                    // ////
                    // 「あ」
                    case 'あ':
                        // Single-letter vowels. う is not among them because it needs the lookahead
                        // handled earlier.
                        listRoman.Add('a');
                        break;
                    // 「い」
                    case 'い':
                        listRoman.Add('i');
                        break;
                    // 「え」
                    case 'え':
                        listRoman.Add('e');
                        break;
                    // 「お」
                    case 'お':
                        listRoman.Add('o');
                        break;
                    // 「か」
                    case 'か':
                        // The plain か-row kana need no lookahead. き is left out here because it
                        // combines with small kana above.
                        listRoman.Add('k');
                        listRoman.Add('a');
                        break;
                    // 「く」
                    case 'く':
                        listRoman.Add('k');
                        listRoman.Add('u');
                        break;
                    // 「け」
                    case 'け':
                        listRoman.Add('k');
                        listRoman.Add('e');
                        break;
                    // 「こ」
                    case 'こ':
                        listRoman.Add('k');
                        listRoman.Add('o');
                        break;
                    // 「さ」
                    case 'さ':
                        // さ, す, せ and そ are plain consonant-vowel pairs. し is handled earlier with
                        // its lookahead.
                        listRoman.Add('s');
                        listRoman.Add('a');
                        break;
                    // 「す」
                    case 'す':
                        listRoman.Add('s');
                        listRoman.Add('u');
                        break;
                    // 「せ」
                    case 'せ':
                        listRoman.Add('s');
                        listRoman.Add('e');
                        break;
                    // 「そ」
                    case 'そ':
                        listRoman.Add('s');
                        listRoman.Add('o');
                        break;
                    // 「た」
                    case 'た':
                        // た is the only た-row kana without lookahead; ち, つ, て and と all read the
                        // next character above.
                        listRoman.Add('t');
                        listRoman.Add('a');
                        break;
                    // 「な」
                    case 'な':
                        // な, ぬ, ね and の are plain pairs, and に is handled above. These four are
                        // also in the set that makes a preceding ん print "nn".
                        listRoman.Add('n');
                        listRoman.Add('a');
                        break;
                    // 「ぬ」
                    case 'ぬ':
                        listRoman.Add('n');
                        listRoman.Add('u');
                        break;
                    // 「ね」
                    case 'ね':
                        listRoman.Add('n');
                        listRoman.Add('e');
                        break;
                    // 「の」
                    case 'の':
                        listRoman.Add('n');
                        listRoman.Add('o');
                        break;
                    // 「は」
                    case 'は':
                        // は, へ and ほ keep "h". ひ and ふ are handled above, where ふ may turn into
                        // "f".
                        listRoman.Add('h');
                        listRoman.Add('a');
                        break;
                    // 「へ」
                    case 'へ':
                        listRoman.Add('h');
                        listRoman.Add('e');
                        break;
                    // 「ほ」
                    case 'ほ':
                        listRoman.Add('h');
                        listRoman.Add('o');
                        break;
                    // 「ま」
                    case 'ま':
                        // Plain ま-row pairs; み is handled above with its lookahead.
                        listRoman.Add('m');
                        listRoman.Add('a');
                        break;
                    // 「む」
                    case 'む':
                        listRoman.Add('m');
                        listRoman.Add('u');
                        break;
                    // 「め」
                    case 'め':
                        listRoman.Add('m');
                        listRoman.Add('e');
                        break;
                    // 「も」
                    case 'も':
                        listRoman.Add('m');
                        listRoman.Add('o');
                        break;
                    // 「や」
                    case 'や':
                        // Full-size や, ゆ and よ always emit "y" plus the vowel, no matter what
                        // comes next. Their small forms are silent, and are only read as lookahead
                        // by the kana before them.
                        listRoman.Add('y');
                        listRoman.Add('a');
                        break;
                    // 「ゆ」
                    case 'ゆ':
                        listRoman.Add('y');
                        listRoman.Add('u');
                        break;
                    // 「よ」
                    case 'よ':
                        listRoman.Add('y');
                        listRoman.Add('o');
                        break;
                    // 「ら」
                    case 'ら':
                        // Plain ら-row pairs; り is handled above.
                        listRoman.Add('r');
                        listRoman.Add('a');
                        break;
                    // 「る」
                    case 'る':
                        listRoman.Add('r');
                        listRoman.Add('u');
                        break;
                    // 「れ」
                    case 'れ':
                        listRoman.Add('r');
                        listRoman.Add('e');
                        break;
                    // 「ろ」
                    case 'ろ':
                        listRoman.Add('r');
                        listRoman.Add('o');
                        break;
                    // 「わ」
                    case 'わ':
                        // わ is "wa". Because っ has no わ case, っわ yields "xtuwa".
                        listRoman.Add('w');
                        listRoman.Add('a');
                        break;
                    // 「を」
                    case 'を':
                        // を is spelled "wo", not "o", so it stays distinct from お in the output.
                        listRoman.Add('w');
                        listRoman.Add('o');
                        break;
                    // 「ん」
                    case 'ん':
                        // ん＋あいうえおなにぬねのやゆよん＋[英数字]は「nn」と配置
                        var setHiragana = new HashSet<char>
                        {
                            'あ',
                            'い',
                            'う',
                            'え',
                            'お',
                            'な',
                            'に',
                            'ぬ',
                            'ね',
                            'の',
                            'や',
                            'ゆ',
                            'よ',
                            'ん',
                            '@',
                        };
                        // Doubles ん when the next character is a vowel, a な- or や-row kana,
                        // another ん, or the '@' placed there at the end of input. A final ん is
                        // therefore always "nn". Traces: ほん gives "honn", こんや gives "konnya" and
                        // きんえん gives "kinnenn". Only the literal '@' counts from outside the kana
                        // range; any other next character gives a single "n".
                        if (setHiragana.Contains(hiraganaNext))
                        {
                            listRoman.Add('n');
                            listRoman.Add('n');
                            break;
                        }

                        // A single 'n' is written before every other next character, for example
                        // さんま becomes "sanma" and かんじ becomes "kanzi".
                        listRoman.Add('n');
                        break;
                    // 「が」
                    case 'が':
                        // が row with "g"; ぎ is handled above with its lookahead.
                        listRoman.Add('g');
                        listRoman.Add('a');
                        break;
                    // 「ぐ」
                    case 'ぐ':
                        listRoman.Add('g');
                        listRoman.Add('u');
                        break;
                    // 「げ」
                    case 'げ':
                        listRoman.Add('g');
                        listRoman.Add('e');
                        break;
                    // 「ご」
                    case 'ご':
                        listRoman.Add('g');
                        listRoman.Add('o');
                        break;
                    // 「ざ」
                    case 'ざ':
                        // ざ, ず, ぜ and ぞ use "z", the same consonant as じ above.
                        listRoman.Add('z');
                        listRoman.Add('a');
                        break;
                    // 「ず」
                    case 'ず':
                        listRoman.Add('z');
                        listRoman.Add('u');
                        break;
                    // 「ぜ」
                    case 'ぜ':
                        listRoman.Add('z');
                        listRoman.Add('e');
                        break;
                    // 「ぞ」
                    case 'ぞ':
                        listRoman.Add('z');
                        listRoman.Add('o');
                        break;
                    // 「だ」
                    case 'だ':
                        // だ is the only だ-row kana without lookahead here; ぢ, づ, で and ど are
                        // handled above.
                        listRoman.Add('d');
                        listRoman.Add('a');
                        break;
                    // 「ば」
                    case 'ば':
                        // Plain ば-row pairs; び is handled above.
                        listRoman.Add('b');
                        listRoman.Add('a');
                        break;
                    // 「ぶ」
                    case 'ぶ':
                        listRoman.Add('b');
                        listRoman.Add('u');
                        break;
                    // 「べ」
                    case 'べ':
                        listRoman.Add('b');
                        listRoman.Add('e');
                        break;
                    // 「ぼ」
                    case 'ぼ':
                        listRoman.Add('b');
                        listRoman.Add('o');
                        break;
                    // 「ぱ」
                    case 'ぱ':
                        // Plain ぱ-row pairs; ぴ is handled above.
                        listRoman.Add('p');
                        listRoman.Add('a');
                        break;
                    // 「ぷ」
                    case 'ぷ':
                        listRoman.Add('p');
                        listRoman.Add('u');
                        break;
                    // 「ぺ」
                    case 'ぺ':
                        listRoman.Add('p');
                        listRoman.Add('e');
                        break;
                    // 「ぽ」
                    case 'ぽ':
                        listRoman.Add('p');
                        listRoman.Add('o');
                        break;
                    // 「〜ー」は「-」と配置
                    case 'ー':
                        // The long-vowel mark becomes a hyphen. For example, らーめん traces to "ra",
                        // "-", "me" and "nn", giving "ra-menn".
                        listRoman.Add('-');
                        break;
                    // 「、」は「,」と配置
                    case '、':
                        // U+3001 was left out of the ignored symbol range precisely so that it
                        // reaches this case.
                        listRoman.Add(',');
                        break;
                    // 「。」は「.」と配置
                    case '。':
                        // U+3002 is likewise outside the ignored range and maps to a full stop.
                        listRoman.Add('.');
                        break;
                }
            }

            // Every character has been visited once by this point. The list is returned as is, so
            // its length can differ from the input length.
            return listRoman;
        }
    }
}
