using System.Collections.Generic;
using System.Linq;
using Alnofen.Core.LocalData;
using Alnofen.Models;

namespace Alnofen.Core.Search
{
    /// <summary>
    /// Searches the hymns held by the DataProxy, by title or by the text of their verses
    /// </summary>
    public class SearchEngine
    {
        public SearchEngine()
        {
        }

        /// <summary>
        /// Finds the hymns whose title holds every word of the search phrase
        /// </summary>
        /// <param name="searchPhrase">the words typed</param>
        /// <returns>one item per hymn, Search holding the title's words</returns>
        public List<SongItem> PerformSearch(string searchPhrase)
        {
            List<SongItem> results = new List<SongItem>();
            List<word> searchWords = GetSearchWords(searchPhrase);
            // This guard is needed because HoldsAll is true for an empty word list, so without it
            // every hymn would be returned.
            if (searchWords.Count == 0)
            {
                return results;
            }

            // Iterates a copy, so a change to the shared numeric list during the search cannot
            // break the loop.
            foreach (Hymn hymn in DataProxy.GetHymnList().ToList())
            {
                // A hymn without a title can never match here.
                if (hymn.Title == null)
                {
                    continue;
                }
                line titleLine = new line(hymn.Title);
                if (HoldsAll(titleLine, searchWords))
                {
                    results.Add(new SongItem
                    {
                        Identifier = hymn.Identifier,
                        Paragraph = hymn.Title,
                        Search = titleLine.getLine().Trim()
                    });
                }
            }
            return results;
        }

        /// <summary>
        /// Finds the verses that hold every word of the search phrase
        /// </summary>
        /// <param name="searchPhrase">the words typed</param>
        /// <returns>one item per verse, with its hymn and verse number, Search holding the verse's words</returns>
        public List<SongItem> PerformAdvSearch(string searchPhrase)
        {
            List<SongItem> results = new List<SongItem>();
            List<word> searchWords = GetSearchWords(searchPhrase);
            // Same empty-phrase guard as PerformSearch.
            if (searchWords.Count == 0)
            {
                return results;
            }

            foreach (Hymn hymn in DataProxy.GetHymnList().ToList())
            {
                if (hymn.Verses == null)
                {
                    continue;
                }
                // A hymn yields one item per matching verse, so it can appear several times in the
                // results.
                for (int i = 0; i < hymn.Verses.Count; i++)
                {
                    string paragraph = hymn.Verses[i].Paragraph;
                    if (paragraph == null)
                    {
                        continue;
                    }
                    line verseLine = new line(paragraph);
                    if (HoldsAll(verseLine, searchWords))
                    {
                        results.Add(new SongItem
                        {
                            Identifier = hymn.Identifier,
                            Paragraph = paragraph,
                            Versenum = i,
                            Search = verseLine.getLine().Trim()
                        });
                    }
                }
            }
            return results;
        }

        /// <summary>
        /// The words of the phrase; a word left empty by its punctuation is kept and finds nothing,
        /// as SearchView's OrganiseList marks every typed word in the results
        /// </summary>
        private List<word> GetSearchWords(string searchPhrase)
        {
            // A null or blank phrase gives no words, so both searches then return nothing.
            if (string.IsNullOrWhiteSpace(searchPhrase))
            {
                return new List<word>();
            }
            return new line(searchPhrase).getWords();
        }

        /// <summary>
        /// true if every search word is found in a word of the line (line.Search finds no empty word)
        /// </summary>
        private bool HoldsAll(line text, List<word> searchWords)
        {
            // Stops at the first word not found. An empty searchWords list gives true.
            foreach (word item in searchWords)
            {
                if (!text.Search(item))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
