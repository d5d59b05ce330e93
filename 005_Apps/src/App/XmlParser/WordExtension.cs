/*
 * Helpers over Word lists ordered by StartIndex: neighbours are found by comparing StartIndex, and
 * insertion shifts later words so the run stays contiguous.
 */
using System.Collections.Generic;
using System.Linq;

namespace App.XmlParser
{
    public static class WordExtension
    {
        public static Word GetPreWord(this IEnumerable<Word> words, Word current)
        {
            if (words == null)
                return null;
            if (current == null)
                return null;

            if (current.StartIndex == 0)
                return null;

            // Assumes the words are ordered by StartIndex; with starts 0, 3, 7 and current at 7
            // this returns the word at 3.
            return words.LastOrDefault(p => p.StartIndex < current.StartIndex);
        }

        public static Word GetNextWord(this IEnumerable<Word> words, Word current)
        {
            if (words == null)
                return null;

            if (current == null)
                return null;

            return words.FirstOrDefault(p => p.StartIndex > current.StartIndex);
        }

        public static void InsertWord(this List<Word> words, int index, Word word)
        {
            if (index > words.Count - 1)
            {
                //最后一个位置
                word.StartIndex = words.Sum(p => p.Length);
                words.Add(word);
            }
            else
            {
                if (index < 0)
                    index = 0;
                var current = words[index];
                word.StartIndex = current.StartIndex;

                //插入当前，然后修改后继节点的startindex
                words.Insert(index, word);
                // Later words move right by the new word's length: inserting length 2 at index 1
                // into starts 0 and 3 gives 0, 3, 5.
                for (int i = index + 1; i < words.Count; i++)
                {
                    words[i].StartIndex += word.Length;
                }
            }
        }
    }
}
