/*
 * Holds a character, an integer position and a Hymn, with no behaviour of its own.
 */
namespace Alnofen.Models
{
    public class AlphaPosition
    {
        public char Alpha { get; set; }
        public int Position { get; set; }
        public Hymn hymn { get; set; }
    }
}
