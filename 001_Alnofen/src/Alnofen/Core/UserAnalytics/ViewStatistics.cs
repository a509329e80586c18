using Alnofen.Core.HymnManagement;
using Alnofen.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Alnofen.Core.UserAnalytics
{
    /// <summary>
    /// Shared, static view ranking. MostViewDataLoaded is false while a recomputation is running.
    /// </summary>
    public static class ViewStatistics
    {
        public static Dictionary<string, long> MostView { get; set; }
        public static Dictionary<string, long> NormalisedMostView { get; set; }
        public static List<Hymn> MostViewList { get; private set; }
        public static bool MostViewDataLoaded { get; private set; }
        public static event EventHandler ViewStatsComplete;

        static ViewStatistics()
        {
            MostView = new Dictionary<string, long>();
            MostViewList = new List<Hymn>();
            MostViewDataLoaded = false;
        }

        public static void Initialise()
        {

        }

        /// <summary>
        /// Orders hymns by number of times they've been viewed and then as key and values.
        /// Keys -> the hymn identifier
        /// Value -> number of views
        /// Also invokes event to inform that viewstatistics have been computed
        /// </summary>
        /// <param name="hymns"></param>
        public static void OrganiseMostViewedHymns(List<Hymn> hymns)
        {
            // Null or empty input leaves the earlier results and the flag untouched and raises no
            // event.
            if (hymns == null)
            {
                return;
            }
            if (hymns.Count == 0)
            {
                return;
            }

            MostViewDataLoaded = false;

            MostView.Clear();
            MostViewList.Clear();

            //Hymns sorted by number of views
            MostViewList = hymns.OrderByDescending(x => x.Views).ToList();

            //Hymns sorted by number of views and collecting the identifiers in a dictionary
            MostView = new Dictionary<string, long>();
            foreach (var item in MostViewList)
            {
                // Add throws on a duplicate Identifier, which leaves MostViewDataLoaded false and
                // skips the event.
                MostView.Add(item.Identifier, item.Views);
            }

            //Hymns sorted by rank but normalised between zero and 100
            NormaliseViews(MostView);

            //Invokes view statistics complete event and sets MostViewDataLoaded to true
            MostViewDataLoaded = true;
            // Both sender and args are null, so handlers must read the static properties.
            ViewStatsComplete?.Invoke(null, null);
        }

        private static void NormaliseViews(Dictionary<string, long> unnormalised)
        {
            NormalisedMostView = new Dictionary<string, long>();
            // Example: views 50, 200, 0 give 25, 100, 0. Integer division truncates, so 1 of 3
            // gives 33.
            var max = unnormalised.Values.ToList().Max();
            if (max == 0)
            {
                // When every hymn has zero views, max 1 avoids division by zero and all values
                // become 0.
                max = 1;
            }

            foreach (var key in unnormalised.Keys)
            {
                NormalisedMostView.Add(key, unnormalised[key] * 100 / max);
            }
        }
    }
}
