/*
 * Tests the list extensions that place Word objects in an expression's text. InsertWord puts a
 * word at a list position, gives it the start where the word before it ends, and moves every later
 * word right by its length. GetPreWord and GetNextWord return a word's neighbours, or null at
 * either end of the list.
 */
using System.Collections.Generic;
using App.XmlParser;
using Xunit;

namespace Tests.Apps
{
    /// <summary>
    /// The words of an expression keep their start in the text: inserting a word shifts every
    /// later word by the inserted length.
    /// </summary>
    public class ExpressionWordTests
    {
        /// <summary>
        /// Three adjacent words: lengths 3, 1 and 2 start at 0, 3 and 4, so the text ends at 6.
        /// </summary>
        private static List<Word> Words()
        {
            return new List<Word>
            {
                new Word { StartIndex = 0, Length = 3 },
                new Word { StartIndex = 3, Length = 1 },
                new Word { StartIndex = 4, Length = 2 },
            };
        }

        [Fact]
        public void InsertWord_ShiftsTheFollowingWords()
        {
            var words = Words();

            words.InsertWord(1, new Word { Length = 5 });

            // The new word takes start 3, where the first word ends. The old words at 3 and 4 each
            // move by its length 5, to 8 and 9.
            Assert.Equal(new[] { 0, 3, 8, 9 }, words.ConvertAll(p => p.StartIndex));
        }

        [Fact]
        public void InsertWord_PastTheEndAppendsAfterAllText()
        {
            var words = Words();
            var last = new Word { Length = 4 };

            // An index beyond the count appends the word rather than failing.
            words.InsertWord(10, last);

            Assert.Same(last, words[3]);
            // The appended word starts where the last word ends: 4 + 2 = 6.
            Assert.Equal(6, last.StartIndex);
        }

        [Fact]
        public void PreAndNextWord()
        {
            var words = Words();

            Assert.Same(words[0], words.GetPreWord(words[1]));
            // The first word has no predecessor and the last has no successor, so both lookups
            // give null.
            Assert.Null(words.GetPreWord(words[0]));
            Assert.Same(words[2], words.GetNextWord(words[1]));
            Assert.Null(words.GetNextWord(words[2]));
        }
    }
}
