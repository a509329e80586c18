using System.Text.RegularExpressions;

namespace Alnofen.Models
{
    /// <summary>
    /// A single cleaned word of a line
    /// </summary>
    public class word
    {
        /// <summary>
        /// initial strings
        /// </summary>
        string _word;
        // digits found in the word
        string num = "";

        /// <summary>
        /// Cleans the given string and stores it as the word
        /// </summary>
        /// <param name="str">string str</param>
        public word(string str)
        {
            _word = str;
            // Punctuation is removed before trimming and the digit scan, so "12." becomes "12".
            removePunc();
            lowerCase();
            trimWord();
            // Called only to fill num, which getNumber depends on; the bool result is discarded.
            hasNumber();
        }

        /// <summary>
        /// checks if the word is empty
        /// </summary>
        /// <returns> true if it is empty, false if it is not</returns>
        public bool isEmpty()
        {
            if (_word.Length == 0) return true;

            return false;
        }
        /// <summary>
        /// getter of the _word string
        /// </summary>
        /// <returns></returns>
        public string getWord()
        {
            return _word;
        }

        /// <summary>
        /// makes the string to lowercase
        /// </summary>
        private void lowerCase()
        {
            _word = _word.ToLower();
        }

        /// <summary>
        /// trims the string and keeps it up to the first space
        /// </summary>
        private void trimWord()
        {
            // Keeps only the text up to the first ASCII space after trimming, so "amen be" becomes
            // "amen". A tab does not stop the copy.
            _word = _word.Trim();
            string spacer = "";
            foreach (char item in _word)
            {
                spacer += item.ToString();
                if (item == char.Parse(" "))
                {
                    break;
                }
            }
            _word = spacer;
            _word = _word.Trim();
        }
        /// <summary>
        /// Checks if the string contains only letters
        /// </summary>
        /// <returns> true if it contains only letters</returns>
        public bool isOnlyAlphabets()
        {

            foreach (char x in _word)
            {
                if (!char.IsLetter(x))
                {
                    return false;
                }
            }
            return true;

        }
        /// <summary>
        /// Checks if the string contains only digits
        /// </summary>
        /// <returns>true if it contains only digits</returns>
        public bool isOnlyDigits()
        {
            foreach (char item in _word)
            {
                if (!char.IsDigit(item))
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// checks if the word has a number
        /// </summary>
        /// <returns>true if it has them return false if it has not</returns>
        public bool hasNumber()
        {
            num = "";
            foreach (char digit in _word)
            {
                if (char.IsDigit(digit))
                {
                    // Collects every digit in the word, even ones that are not adjacent. For
                    // example, "1a2" gives num "12" and getNumber 12.
                    num += digit.ToString();
                }
            }
            if (num != "")
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// gets the whole number
        /// </summary>
        /// <returns></returns>
        public int getNumber()
        {
            if (num != "")
            {
                // A digit run too large for int makes TryParse fail, so number stays 0 and the
                // word counts as having no number.
                int.TryParse(Regex.Match(num, @"\d+").Value, out int number);
                return number;
            }
            return 0;
        }
        /// <summary>
        /// removes punction from the string
        /// </summary>
        private void removePunc()
        {
            foreach (char es in _word)
            {
                if (char.IsPunctuation(es))
                {
                    // Removes every occurrence of this character at once, so "a.b,c" gives "abc".
                    // The loop walks the original string, so reassigning _word does not disturb
                    // it. Symbols such as "+" or "$" are not punctuation and stay.
                    _word = _word.Replace(es.ToString(), string.Empty);
                }
            }
        }

  
        /// <summary>
        /// checks the characters of the converted character
        /// </summary>
        /// <returns> array length in char</returns>
        public int GetCharNum()
        {
            // Same value as _word.Length.
            return _word.ToCharArray().Length;
        }

        public bool isQueryable()
        {
            // An all-punctuation token such as "--" cleans to an empty word and is not queryable.
            if (_word.Length >= 1) return true;
            return false;
        }
    }
}
