using System;

namespace Alnofen.Models
{
    /// <summary>
    /// A hymn verse chosen for one day
    /// </summary>
    public class DailyHymn
    {
        public DailyHymn() { }

        public string Identifier { get; set; }

        public int VerseNumber { get; set; }

        public Verse HymnVerse { get; set; }

        public DateTime Date { get; set; }
    }
}
