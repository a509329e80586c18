using System;
using System.Collections.Generic;
using System.Linq;

namespace Alnofen.Models
{
    /// <summary>
    /// A line of text split into words
    /// </summary>
    public class line
    {
        // initial string
        string _line;
        /// <summary>
        /// number of the line
        /// </summary>
        int number;
        /// <summary>
        /// Line copy
        /// </summary>
        string _lineCopy;
        /// <summary>
        /// Word extraction list in this line
        /// </summary>
        List<word> TheWords = new List<word>();
        /// <summary>
        /// word holding the number of the line
        /// </summary>
        string identifier = "";
        /// <summary>
        /// initializes the line and extracts its words
        /// </summary>
        /// <param name="str">the line text</param>
        public line(string str)
        {
            // _line and _lineCopy get the same text and are assigned only here, so both always
            // hold the raw, uncleaned input. A null str throws in extractWords.
            _line = str;
            _lineCopy = str;
            TheWords = new List<word>();
            extractWords();
        }
        /// <summary>
        /// Gets the number of chars in this line
        /// </summary>
        /// <returns>the number of chars</returns>
        public int GetNumberOfChars()
        {
            // Counts raw characters, including spaces and punctuation. For example, "Hymn 12."
            // gives 8.
            return _lineCopy.Length;
        }
        /// <summary>
        /// check if this line is empty
        /// </summary>
        /// <returns>true if it is empty</returns>
        public bool isEmpty()
        {
            // A token made only of punctuation, such as "-", becomes an empty word but still
            // counts. So a line like "- ." is not empty.
            if (_line.Length == 0 || TheWords.Count == 0) return true;

            return false;
        }
        /// <summary>
        /// Checks if this line has the number
        /// </summary>
        /// <returns>yes it has a number</returns>
        public bool ContainsNumber()
        {
            // As a side effect, this caches the number and text of the first word whose digits
            // parse to non-zero. A word such as "0" is skipped. Words "12a" and "7" give number 12
            // and identifier "12a".
            foreach (word item in TheWords)
            {
                if (item.getNumber() != 0)
                {
                    number = item.getNumber();
                    identifier = item.getWord();
                    return true;
                }
            }
            return false;
        }

        public string GetIdentifier()
        {
            // Called only to fill identifier; the bool result is ignored.
            ContainsNumber();
            return identifier;
        }

        /// <summary>
        /// splits the string on white space
        /// </summary>
        private void extractWords()
        {
            TheWords.Clear();
            // An empty separator array makes Split break on any whitespace, and RemoveEmptyEntries
            // drops the gaps, so "a   b" gives two words.
            foreach (string item in _line.Split(new char[] { }, StringSplitOptions.RemoveEmptyEntries).ToList())
            {
                TheWords.Add(new word(item));
            }

        }
        /// <summary>
        /// gets the number of the first word that has a number
        /// </summary>
        /// <returns>number of the line</returns>
        public int getNumber()
        {
            ContainsNumber();
            return number;
        }
        /// <summary>
        /// joins the words with spaces
        /// </summary>
        /// <returns>the line of words</returns>
        public string getLine()
        {
            string line = "";
            foreach (word word in TheWords)
            {
                // Every word, including the last, is followed by a space. The words are the
                // cleaned forms, so "12 Amen." gives "12 amen ".
                line += word.getWord() + " ";
            }
            return line;
        }

        public string GetLineWithoutIdentifier()
        {
            string line = "";
            foreach (word word in TheWords)
            {
                // Drops every word that contains a digit, not only the identifier. For example, "3
                // abide 2nd" gives "abide ".
                if (!word.hasNumber())
                {
                    line += word.getWord() + " ";
                }
            }
            return line;
        }
        /// <summary>
        /// Conditional statement if it has no string it will retun false if it has it it will return true
        /// </summary>
        /// <param name="search_word"> word to check</param>
        /// <returns> true if contains a string and false</returns>
        public bool contains(word search_word)
        {
            // Whole-word comparison; both sides were lowercased by word, so case does not matter.
            if (!search_word.isQueryable()) return false;

            foreach (word word in TheWords)
            {
                if (word.getWord() == search_word.getWord())
                {
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// checks if any word in the line contains the search word
        /// </summary>
        /// <param name="search_word"> serach words </param>
        /// <returns> true if a word contains the search word </returns>
        public bool Search(word search_word)
        {
            // This guard matters because an empty search word is a substring of every word and
            // would match any non-empty line.
            if (!search_word.isQueryable()) return false;

            foreach (word word in TheWords)
            {
                // Substring match, so "lord" also matches "lords".
                if (word.getWord().Contains(search_word.getWord()))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// The is the public method that serachs the matching to the input search_word
        /// </summary>
        /// <param name="search_word"></param>
        /// <returns> true if it finds it false if not found</returns>
        public bool ExactSearch(word search_word)
        {
            if (!search_word.isQueryable()) return false;

            foreach (word word in TheWords)
            {
                if (word.getWord() == search_word.getWord())
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Getter for the {TheWords}
        /// </summary>
        /// <returns> return the list of words </returns>
        public List<word> getWords()
        {
            // Returns the live list, so changes made by callers also change this line and its
            // cached number.
            return TheWords;
        }
    }
}
