/*
 * Keeps an in-memory and persisted hymn list in step with a server collection, and counts likes,
 * searches and views per hymn identifier locally until they are pushed to the server as
 * increments. The static constructor loads the three counter dictionaries from AppSettings and
 * reloads them whenever the app's pause-state event reports false. Each Record method changes one
 * counter and writes the whole dictionary back to AppSettings. RecordLike and RecordDisLike also
 * adjust the hymn's Likes in MyHymns. UpdateLocalChangesToServer merges the counters per hymn,
 * empties them, sends each hymn's batch, and adds back any batch whose write fails.
 */
using System;
using System.Collections.Generic;
using Alnofen.Core.LocalData;
using Alnofen.Core.ServerDatabase;
using System.Linq;
using System.Threading.Tasks;
using Alnofen.Models;
using Plugin.LocalNotification;

namespace Alnofen.Core.HymnManagement
{
    /// <summary>
    /// This class handles keeping hymns up to date with the server hymns and also saves
    /// local changes to hymns to be sent to the server at a later time
    /// </summary>
    public static class HymnManager
    {
        /// <summary>
        /// Working list used by the like methods and GetHymns; it starts empty and is replaced by
        /// HasHymns and UpdateHymns.
        /// </summary>
        static List<Hymn> MyHymns = new List<Hymn>();

        static string HymnsServerCollectionName;

        /// <summary>
        /// Pending per-hymn counts not yet sent to the server, keyed by hymn identifier; after
        /// dislikes a like count can be negative.
        /// </summary>
        static Dictionary<string, long> LocalLikes;

        static Dictionary<string, long> LocalSearches;

        static Dictionary<string, long> LocalViews;

        /// <summary>
        /// Adds one to the hymn's pending view count, starting at 1 for a new identifier, then
        /// persists the whole dictionary.
        /// </summary>
        public static void RecordView(string hymnIdentifier)
        {
            if (LocalViews.ContainsKey(hymnIdentifier))
            {
                LocalViews[hymnIdentifier] += 1;
            }
            else
            {
                LocalViews.Add(hymnIdentifier, 1);
            }
            AppSettings.LocalViews = LocalViews;
        }

        // Load the hymns from the server, determine the latest time the hymns where updated. Hymns are updated on the server if there is 
        // a new change in one
        // Keep a local reference of how many likes a hymn has. It can not have less than 0 likes.
        // Send local likes to the server
        // recieve likes from server

        static HymnManager()
        {
            HymnsServerCollectionName = "SothoHymns";
            refreshinfo();
            App.AppPauseStateChanged += App_AppPauseStateChanged;
        }
        private static void App_AppPauseStateChanged(object sender, bool e)
        {
            if (!e)
            {
                refreshinfo();
            }
        }

        /// <summary>
        /// Replaces the in-memory dictionaries with the ones stored in AppSettings, so values
        /// persisted while the app was away are picked up; the static constructor runs this before
        /// any Record method can touch the dictionaries.
        /// </summary>
        static void refreshinfo()
        {
            LocalLikes = AppSettings.LocalLikes;
            LocalSearches = AppSettings.LocalSearches;
            LocalViews = AppSettings.LocalViews;
        }

        public static async Task UpdateLocalChangesToServer()
        {
            refreshinfo();

            
        
            // Groups the three counters per hymn. For example, hymn "12" with 2 likes and 3 views
            // becomes {"Likes": 2, "Views": 3}. Add cannot collide, because each source dictionary
            // has unique keys and each loop uses a different inner key.
            Dictionary<string, Dictionary<string, long>> HymnIds = new Dictionary<string, Dictionary<string, long>>();

            foreach (var HymnId in LocalLikes.Keys)
            {
               
                if (HymnIds.ContainsKey(HymnId))
                {
                    var Dic = HymnIds[HymnId];
                    Dic.Add("Likes", LocalLikes[HymnId]);
                    HymnIds[HymnId] = Dic;

                }
                else
                {
                    var Dic = new Dictionary<string, long>();
                    Dic.Add("Likes", LocalLikes[HymnId]);
                    HymnIds.Add(HymnId, Dic);
                }
            }

            foreach (var HymnId in LocalSearches.Keys)
            {

                if (HymnIds.ContainsKey(HymnId))
                {
                    var Dic = HymnIds[HymnId];
                    Dic.Add("Searches", LocalSearches[HymnId]);
                    HymnIds[HymnId] = Dic;

                }
                else
                {
                    var Dic = new Dictionary<string, long>();
                    Dic.Add("Searches", LocalSearches[HymnId]);
                    HymnIds.Add(HymnId, Dic);
                }
            }


            foreach (var HymnId in LocalViews.Keys)
            {

                if (HymnIds.ContainsKey(HymnId))
                {
                    var Dic = HymnIds[HymnId];
                    Dic.Add("Views", LocalViews[HymnId]);
                    HymnIds[HymnId] = Dic;

                }
                else
                {
                    var Dic = new Dictionary<string, long>();
                    Dic.Add("Views", LocalViews[HymnId]);
                    HymnIds.Add(HymnId, Dic);
                }
            }

            //Clear local variables
            ClearLikes();
            ClearSearch();
            ClearViews();

            // The counters were cleared before these awaits, so anything recorded while the writes
            // are in flight lands in the fresh dictionaries and is kept.
            foreach (var HymnId in HymnIds.Keys)
            {
                 if (!await DatabaseOperation.WriteIncreament(HymnsServerCollectionName, HymnId, HymnIds[HymnId]))
                 {
                     //Keep the changes that were not sent for the next upload
                     foreach (var change in HymnIds[HymnId])
                     {
                         // A failed batch is added onto whatever has been recorded since the
                         // clear, e.g. 2 unsent likes plus 1 new like gives 3. Any key other than
                         // "Likes" or "Searches" goes back into views.
                         var local = change.Key == "Likes" ? LocalLikes : change.Key == "Searches" ? LocalSearches : LocalViews;
                         local[HymnId] = (local.ContainsKey(HymnId) ? local[HymnId] : 0) + change.Value;
                     }
                     // Persisting after each failed hymn keeps AppSettings in step with the
                     // restored counts.
                     AppSettings.LocalLikes = LocalLikes;
                     AppSettings.LocalSearches = LocalSearches;
                     AppSettings.LocalViews = LocalViews;
                 }
            }
        }

        /// <summary>
        /// Adds one both to the pending like count and to the displayed Likes of the matching hymn
        /// in MyHymns, then persists the hymn list and the counters. It relies on the hymn being in
        /// MyHymns, which HasHymns or UpdateHymns fill.
        /// </summary>
        public static void RecordLike(string hymnIdentifier)
        {
            //Update local like counter
            if (LocalLikes.ContainsKey(hymnIdentifier))
            {
                LocalLikes[hymnIdentifier]  +=  1;
            }
            else
            {
                LocalLikes.Add(hymnIdentifier, 1);
            }

            //update user interface hymns
            var index = MyHymns.FindIndex(x => x.Identifier == hymnIdentifier);
           
            MyHymns[index].Likes++;
            AppSettings.UpdatedHymns = MyHymns;

            AppSettings.LocalLikes = LocalLikes;
        }
        /// <summary>
        /// Subtracts one from the pending like count and removes the entry when it reaches zero, so
        /// a like followed by a dislike leaves nothing to send. A dislike with no pending entry is
        /// stored as -1 and sent with that value.
        /// </summary>
        public static void RecordDisLike(string hymnIdentifier)
        {

            //Update Local Dislike
            if (LocalLikes.ContainsKey(hymnIdentifier))
            {
                LocalLikes[hymnIdentifier] += -1;

                if(LocalLikes[hymnIdentifier] == 0)
                {
                    LocalLikes.Remove(hymnIdentifier);
                }
            }
            else
            {
                LocalLikes.Add(hymnIdentifier, -1);
            }
            //update user interface hymns
            var index = MyHymns.FindIndex(x => x.Identifier == hymnIdentifier);
            // The displayed count stops at zero even though the pending count can go below it:
            // Likes 0 stays 0 while the pending entry becomes -1.
            if (MyHymns[index].Likes > 0)
            {
                MyHymns[index].Likes--;
            }
         

            AppSettings.UpdatedHymns = MyHymns;

            AppSettings.LocalLikes = LocalLikes;
        }
        public static void RecordSearch(string hymnIdentifier)
        {
            if (LocalSearches.ContainsKey(hymnIdentifier))
            {
                LocalSearches[hymnIdentifier] += 1;
            }
            else
            {

                LocalSearches.Add(hymnIdentifier, 1);
            }
            AppSettings.LocalSearches = LocalSearches;

        }
        /// <summary>
        /// Empties the current dictionary, swaps in a new one and persists the empty state;
        /// ClearViews and ClearLikes follow the same steps.
        /// </summary>
        public static void ClearSearch()
        {

            LocalSearches.Clear();
          
            LocalSearches = new Dictionary<string, long>();
            AppSettings.LocalSearches = LocalSearches;
        }

        public static void ClearViews()
        {

            LocalViews.Clear();

            LocalViews = new Dictionary<string, long>();
            AppSettings.LocalViews = LocalViews;
        }


        public static void ClearLikes()
        {
            LocalLikes.Clear();
            LocalLikes = new Dictionary<string, long>();
            AppSettings.LocalLikes = LocalLikes;
        }



        /// <summary>
        /// Fetches hymns changed since the stored server watermark and merges them into the
        /// persisted list by identifier, replacing matches and appending new ones. When nothing
        /// comes back, neither the list nor either timestamp changes.
        /// </summary>
        public async static Task UpdateHymns()
        {

        
            List<Hymn> HymnsFromServ = await DatabaseOperation.GetAllLatestdocumentsServer<Hymn>(HymnsServerCollectionName, AppSettings.UpdateHymnsLatestTime);
         

            if(HymnsFromServ.Count > 0)
            {
                List<Hymn> Hymns = new List<Hymn>(AppSettings.UpdatedHymns);
                
                foreach (var hymn in HymnsFromServ)
                {
                    int index = Hymns.FindIndex(x => x.Identifier == hymn.Identifier);

                    if (index != -1)
                    {
                        Hymns[index] = hymn;
                    }
                    else
                    {
                        Hymns.Add(hymn);

                    }

                }


                // Sorts by the identifier string, so "10" comes before "2".
                Hymns = Hymns.OrderBy(x => x.Identifier).ToList();

                MyHymns = Hymns;
                AppSettings.UpdatedHymns = Hymns;

                // The new watermark is the latest LatestTime among the fetched hymns, so the next
                // call asks only for later changes. HymnLatestCheckTime records the local time of
                // this merge.
                AppSettings.UpdateHymnsLatestTime = HymnsFromServ.Max(x => x.LatestTime);

                AppSettings.HymnLatestCheckTime = DateTime.Now;
            }



        }

        /// <summary>
        /// Reloads MyHymns as a copy of the persisted list, then reports whether that list has any
        /// hymn.
        /// </summary>
        public static bool HasHymns()
        {
            MyHymns = new List<Hymn>(AppSettings.UpdatedHymns);

            if(MyHymns.Count == 0)
            {

                return false;
            }

            return true;
        }

        public static DateTimeOffset GetLatestHymnServerUpdateTime()
        {
            return AppSettings.UpdateHymnsLatestTime;
        }
        public static  DateTime GetLastLocalHymnUpdateTime()
        {
            return AppSettings.HymnLatestCheckTime;
        }
        /// <summary>
        /// Returns a new list, so callers can add or remove items without changing MyHymns.
        /// </summary>
        public static List<Hymn> GetHymns()
        {
            return new List<Hymn>(MyHymns);
        }
     
       
    }
}
