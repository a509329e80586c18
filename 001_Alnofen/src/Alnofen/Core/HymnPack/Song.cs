/*
 * Builds the display model of one hymn for a view. It copies identifier, title, author and verses
 * from DataProxy and sets each verse's Highlightcolor from app resources. One path highlights the
 * verse at a given index. The other highlights every verse whose normalized text contains a
 * normalized search phrase. Both fall back to hymn "1" with no highlighting if anything throws.
 * The verses live in a static list, so every Song instance shares it, and GetSefelaVerseList
 * returns whatever the most recently built song stored.
 */
using Alnofen.Models;
using System.Collections.Generic;
using Xamarin.Forms;
using Alnofen.Core.LocalData;
using System.Text.RegularExpressions;

namespace Alnofen.Core.HymnPack
{
    public class Song
    {
        /// <summary>
        /// Used when opening from the list view
        /// </summary>
        public Song(string identifier, string _searchPhrase)
        {
            this.Author = "";
            this.Identifier = "";
            this.Title = "";
            // Without a loaded hymn list nothing is built, and Author, Identifier and Title stay
            // empty strings.
            if (DataProxy.GetHymnList().Count > 0)
            {
                BuildSong(identifier, _searchPhrase);
            }

        }
        /// <summary>
        /// used when opening the search view of a song
        /// </summary>
        public Song(string identifier, int verse)
        {
            this.Author = "";
            this.Identifier = "";
            this.Title = "";
            if (DataProxy.GetHymnList().Count > 0)
            {
                BuildSong(identifier, verse);
            }
        }
        static List<Verse> VerseList = new List<Verse>();
        /// <summary>
        /// coming from search
        /// </summary>
        private void BuildSong(string identifier, int verse)
        {
            try
            {
                Hymn myhymn = DataProxy.GetHymnWithIdentifier(identifier);

                this.Identifier = myhymn.Identifier;
                this.Title = myhymn.Title;
                this.Author = myhymn.Author;
                VerseList = new List<Verse>(myhymn.Verses);

               
                for (int i = 0; i < VerseList.Count; i++)
                {
                    // The verse argument is a zero-based index, so 0 highlights the first verse; a
                    // value outside the list leaves every verse in the foreground color.
                    if(i == verse)
                    {
                        // HighlightColor is read as a string, while MyForegroundColor is read as a
                        // Color and converted to hex, so both end up as text in Highlightcolor.
                        VerseList[i].Highlightcolor = (string)Application.Current.Resources["HighlightColor"];
                    }
                    else
                    {
                        VerseList[i].Highlightcolor = ((Color)Application.Current.Resources["MyForegroundColor"]).ToHex();
                      
                    }
                }
            }
            catch
            { 
                // Any exception rebuilds the song from hymn "1" with an empty phrase, and an empty
                // phrase highlights no verse.
                Helper.Debug.Print("Could not update colors");
                BuildSong("1", ""); 
            }
           
        }
        /// <summary>
        /// Coming from list
        /// </summary>
        private void BuildSong(string search_id, string PhraseToSearch)
        {
            try
            {
                Hymn myhymn = DataProxy.GetHymnWithIdentifier(search_id);
                this.Identifier = myhymn.Identifier;
                this.Title = myhymn.Title;
                this.Author = myhymn.Author;
                VerseList = new List<Verse>(myhymn.Verses);

                string PhraseFormatted = "";
                // The regex strips tab characters and the literal text "/n" and "/r" before the
                // phrase is split into words.
                line lin = new line(Regex.Replace(PhraseToSearch, @"\t|/n|/r", ""));

                if (PhraseToSearch != "")
                {
                    foreach (word item in lin.getWords())
                    {
                        // Each word is followed by one space, and verses are rebuilt the same way,
                        // so the phrase's last word must also be followed by a space in the verse
                        // text to match.
                        PhraseFormatted += item.getWord() + " ";
                    }
                }


                for (int i = 0; i < VerseList.Count; i++)
                {
                    VerseList[i].Highlightcolor = ((Color)Application.Current.Resources["MyForegroundColor"]).ToHex();

                    line lin2 = new line(Regex.Replace(VerseList[i].Paragraph, @"\t|/n|/r", ""));
                    string VerseFormatted = "";
                    foreach (word item in lin2.getWords())
                    {
                        VerseFormatted += item.getWord() + " ";
                    }

                    VerseFormatted = VerseFormatted.Replace("  ", " ");

                    PhraseFormatted = PhraseFormatted.Replace("  ", " ");

                    // An empty phrase never highlights, so a song opened from the list without a
                    // search shows all verses in the foreground color.
                    if (PhraseFormatted != "" && VerseFormatted.Contains(PhraseFormatted))
                    {
                        VerseList[i].Highlightcolor = (string)Application.Current.Resources["HighlightColor"];
                    }
                }
            }
            catch
            {
                Helper.Debug.Print("Could not update colors");
                BuildSong("1", "");
            }
          

        }
        public List<Verse> GetSefelaVerseList()
        {
            return VerseList;
        }

       
        
        public string Author { get; private set; }
        public string Identifier { get; private set; }
        public string Title { get; private set; }

    }
}
