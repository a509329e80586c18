/*
 * Plain data for one song entry; Versenum starts at -1, not 0, until set.
 */
namespace Alnofen.Models
{
    /// <summary>
    /// Songs item class
    /// </summary>
    public class SongItem
    {
        public SongItem()
        {
            Versenum = -1;
        }
        public string Search { get; set; }
        public string Paragraph { get; set; }
        public string Identifier { get; set; }
        public int Versenum { get; set; }
    }
}
