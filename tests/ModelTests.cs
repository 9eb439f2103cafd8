/*
 * Checks two models: the hiragana-to-roman converter, whose output chars are joined into a string
 * and compared exactly, and the typing-text model, whose per-key results and completion event are
 * asserted.
 */
using System.Linq;
using Enums;
using Models;
using Xunit;

namespace Tests
{
    public class ConvertHiraganaToRomanModelTests
    {
        /// <summary>
        /// A new converter is made for each call, so no state carries from one inline case to the
        /// next.
        /// </summary>
        private static string Roman(string hiragana) =>
            new string(new ConvertHiraganaToRomanModel().ConvertHiraganaToRoman(hiragana.ToCharArray()).ToArray());

        /// <summary>
        /// Small tsu repeats the first letter of the next kana's romaji, so "っふ" gives "hhu". With
        /// nothing after it, as in "あっ", it is written alone as "xtu".
        /// </summary>
        [Theory]
        [InlineData("かった", "katta")]
        [InlineData("きっぷ", "kippu")]
        [InlineData("まっちゃ", "mattya")]
        [InlineData("っふぁ", "ffa")]
        [InlineData("いっふぉ", "iffo")]
        [InlineData("っふ", "hhu")]
        [InlineData("あっ", "axtu")]
        public void SmallTsuDoublesTheNextConsonant(string hiragana, string roman)
        {
            Assert.Equal(roman, Roman(hiragana));
        }

        /// <summary>
        /// ん gives "nn" before a vowel or a y-sound and at the end, but a single n before another
        /// consonant, as "かんじ" gives "kanzi".
        /// </summary>
        [Theory]
        [InlineData("きんえん", "kinnenn")]
        [InlineData("こんや", "konnya")]
        [InlineData("かんじ", "kanzi")]
        [InlineData("ほん", "honn")]
        public void NIsDoubledBeforeVowelsAndAtTheEnd(string hiragana, string roman)
        {
            Assert.Equal(roman, Roman(hiragana));
        }

        [Theory]
        [InlineData("らーめん", "ra-menn")]
        [InlineData("すーぷ", "su-pu")]
        public void LongVowelMarkBecomesHyphen(string hiragana, string roman)
        {
            Assert.Equal(roman, Roman(hiragana));
        }
    }

    public class CurrentTypingTextModelTests
    {
        /// <summary>
        /// Platform, text and index are set in this order. A model given no platform returns None
        /// for every key, as the last test shows.
        /// </summary>
        private static CurrentTypingTextModel ModelWith(string characters)
        {
            var model = new CurrentTypingTextModel();
            model.SetOperatingSystemName(OperatingSystemName.Windows);
            model.SetCharacters(characters);
            model.ResetCharactersIndex();
            return model;
        }

        [Fact]
        public void TypeCharacterGivesCorrectIncorrectAndFinished()
        {
            // A wrong key gives Incorrect and does not advance. TextCompleted fires once, only on
            // the key that yields Finished.
            var model = ModelWith("ka");
            var completed = 0;
            model.TextCompleted += () => completed++;

            Assert.Equal(TypeResult.Incorrect, model.TypeCharacter('a'));
            Assert.Equal(TypeResult.Correct, model.TypeCharacter('k'));
            Assert.Equal(0, completed);
            Assert.Equal(TypeResult.Finished, model.TypeCharacter('a'));
            Assert.Equal(1, completed);
        }

        [Fact]
        public void TypeCharacterGivesNoneWhenThereIsNothingToType()
        {
            var finished = ModelWith("a");
            finished.TypeCharacter('a');
            Assert.Equal(TypeResult.None, finished.TypeCharacter('a'));

            Assert.Equal(TypeResult.None, ModelWith("").TypeCharacter('a'));
            Assert.Equal(TypeResult.None, ModelWith("a").TypeCharacter('\b'));

            var noPlatform = new CurrentTypingTextModel();
            noPlatform.SetCharacters("a");
            Assert.Equal(TypeResult.None, noPlatform.TypeCharacter('a'));
        }
    }
}
