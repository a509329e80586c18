using Alnofen.Core.HymnManagement;
using Alnofen.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Alnofen.Core.UserAnalytics
{
    public static class SearchStatistics
    {

        /// <summary>
        /// Raw search counts keyed by hymn identifier. They are replaced on every run.
        /// </summary>
        public static Dictionary<string, long> Mostsearched { get; set; }
        public static Dictionary<string, long> NormalisedMostsearched { get; set; }
        public static List<Hymn> MostSearchedList { get; private set; }
        public static bool MostSearchedDataLoaded { get; private set; }
        public static event EventHandler SearchStatsComplete;

        static SearchStatistics()
        {
            Mostsearched = new Dictionary<string, long>();
            NormalisedMostsearched = new Dictionary<string, long>();
            MostSearchedList = new List<Hymn>();
            MostSearchedDataLoaded = false;
        }

        public static void Initialise()
        {

        }

        /// <summary>
        /// Orders hymns by number of times they've been searched and then as key and values.
        /// Keys -> the hymn identifier
        /// Value -> number of searches
        /// Also invokes event to inform that searchstatistics have been computed
        /// </summary>
        /// <param name="hymns"></param>
        public static void OrganiseMostSearchedHymns(List<Hymn> hymns)
        {
            // Null or empty input leaves the previous results and the flag as they were, and no
            // event fires.
            if (hymns == null)
            {
                return;
            }
            if (hymns.Count == 0)
            {
                return;
            }

            // The flag stays false while the dictionaries are rebuilt, so the merge in
            // AllStatistics is not triggered from partial data.
            MostSearchedDataLoaded = false;

            Mostsearched.Clear();
            MostSearchedList.Clear();

            //Hymns sorted by search count
            MostSearchedList = hymns.OrderByDescending(x => x.Searches).ToList();

            //Hymns sorted by search count and indentifiers collected
            Mostsearched = new Dictionary<string, long>();
            foreach (var item in MostSearchedList)
            {
                // Add throws on a duplicate identifier. That aborts the run with the flag still
                // false and no event.
                Mostsearched.Add(item.Identifier, item.Searches);
            }

            //Hymns sorted by rank but normalised between zero and 100
            NormaliseSearches(Mostsearched);

            //Sets MostSearchedDataLoaded to true and invokes search statistics complete event
            MostSearchedDataLoaded = true;
            // The event is raised on the caller's thread with a null sender and null args.
            SearchStatsComplete?.Invoke(null, null);
        }

        /// <summary>
        /// Normalises search count between 0 and 100 with largest count being 100
        /// and smallest count being closer to 0
        /// </summary>
        /// <param name="unnormalised"></param>
        private static void NormaliseSearches(Dictionary<string, long> unnormalised)
        {
            NormalisedMostsearched = new Dictionary<string, long>();
            // Max is safe here because the input is never empty. A max of 0 becomes 1, so every
            // score is 0 instead of dividing by zero.
            var max = unnormalised.Values.ToList().Max();
            if (max == 0)
            {
                max = 1;
            }
            foreach (var key in unnormalised.Keys)
            {
                // Integer division truncates. For example, 37 searches with a max of 80 gives 3700
                // / 80 = 46.
                NormalisedMostsearched.Add(key, unnormalised[key] * 100 / max);
            }
        }
    }
}
