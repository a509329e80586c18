using Alnofen.Core.HymnManagement;
using Alnofen.Models;
using Acr.UserDialogs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alnofen.Core.LocalData;

namespace Alnofen.Core.UserAnalytics
{
    /// <summary>
    /// Merges the search and view rankings into MainStatsList. The static constructor subscribes to
    /// both completion events before any statistics run.
    /// </summary>
    public static class AllStatistics
    {
        public static bool MostSearchedDataLoaded => SearchStatistics.MostSearchedDataLoaded;
        public static bool MostViewedDataLoaded => ViewStatistics.MostViewDataLoaded;
        public static bool MainStatsDataLoaded { get; private set; } = false;
        public static List<Hymn> MostSearchedList => SearchStatistics.MostSearchedList;
        public static List<Hymn> MostViewedList => ViewStatistics.MostViewList;
        public static List<Hymn> MainStatsList { get; private set; }
        private static Dictionary<string, long> MainStats { get; set; }

        static AllStatistics()
        {
            BackgroundWorker.AllUsersUpdated += BackgroundWorker_AllUsersUpdated;
            ViewStatistics.ViewStatsComplete += ViewStatistics_ViewStatsComplete;
            SearchStatistics.SearchStatsComplete += SearchStatistics_SearchStatsComplete;
        }

        /// <summary>
        /// The merge runs only when the view side is already loaded. Whichever side finishes second
        /// triggers it.
        /// </summary>
        private static void SearchStatistics_SearchStatsComplete(object sender, EventArgs e)
        {
            if (MostViewedDataLoaded)
            {
                OrganiseMainStat();
            }
        }

        /// <summary>
        /// This mirrors the search handler, so a single completion is enough only once the other
        /// side has loaded.
        /// </summary>
        private static void ViewStatistics_ViewStatsComplete(object sender, EventArgs e)
        {
            if (MostSearchedDataLoaded)
            {
                OrganiseMainStat();
            }
        }

        private static void OrganiseMainStat()
        {
            MainStatsDataLoaded = false;
            // Copying keeps the view ranks from being added into SearchStatistics' own dictionary.
            MainStats = new Dictionary<string, long>(SearchStatistics.NormalisedMostsearched);

            var temp = new Dictionary<string, long>(ViewStatistics.NormalisedMostView);

            /*
            (Key , Value)
            > Key - Hymn Identifier
            > Value - Rank in terms of search and views according to users
            A hymn ranked higher is valued more by users

            This dictionary stores all the ranks of all hymns universally

             These ranks are combined by adding the view rank together with the search rank of a hymn and storing it
             in MainStats Dictionary with the hymn as key
            */

            foreach (var key in temp.Keys)
            {
                // Ranks are summed. For example, a search rank of 100 plus a view rank of 40 gives
                // 140. A hymn missing from one side keeps just its other rank.
                if (MainStats.ContainsKey(key))
                {
                    MainStats[key] += temp[key];
                }
                else
                {
                    MainStats.Add(key, temp[key]);
                }
            }

            //sort views and searches ratings in a descending manner so that
            //most viewed and also searched hymns are at the front of the list

            var orderedMainStats = MainStats.ToList().OrderByDescending(x => x.Value).ToList();
            var tempList = new List<Hymn>();

            //Find all hymns whose identifiers are in the sorted dictionary
            foreach (var id in orderedMainStats)
            {
                // An identifier whose lookup throws is skipped, so the list can be shorter than
                // MainStats.
                try
                {
                    var hymn = DataProxy.GetHymnWithIdentifier(id.Key);
                    tempList.Add(hymn);
                }
                catch (Exception e)
                {
                }
            }

            // The finished list is assigned in one step, so readers never see it half filled.
            MainStatsList = tempList;
            MainStatsDataLoaded = true;
            //Set MainStat as the list for Daily Hymn
            ManageDailyHymns.ConstructDailyHymns(MainStatsList);
        }

        private static void BackgroundWorker_AllUsersUpdated(object sender, EventArgs e)
        {
            // Only search statistics are recomputed here, on a background task. The merge then
            // runs on that thread if view data is loaded.
            Task.Factory.StartNew(() => { SearchStatistics.OrganiseMostSearchedHymns(HymnManager.GetHymns()); });
        }

        /// <summary>
        /// This runs on the caller's thread. The view side completes second, so it is the one that
        /// triggers the merge.
        /// </summary>
        public static void AnalyseStats()
        {
            var hymns = HymnManager.GetHymns();
            SearchStatistics.OrganiseMostSearchedHymns(hymns);
            ViewStatistics.OrganiseMostViewedHymns(hymns);
        }

        public static void Initialise()
        {
            SearchStatistics.Initialise();
            ViewStatistics.Initialise();
        }
    }
}
