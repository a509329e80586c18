/*
 * Plain data for one search result. VerseNumber starts at -1, not the default 0, until a caller
 * sets it.
 */
namespace Alnofen.Models
{
    /// <summary>
    /// Search Items class
    /// </summary>
    public class SearchItem
    {
        public SearchItem()
        {
            VerseNumber = -1;
        }
        public string Searchphrase { get; set; }
        public int VerseNumber { get; set; }
        public string Paragraph { get; set; }

        public string Identifier { get; set; }

        public int SearchCount { get; set; }
    }
}
