/*
 * Downloads user records in batches in the background and hands them to DataProxy. A timer created
 * in the static constructor triggers ReloadUsers, which takes up to DownloadItemsCount names from
 * the front of AppSettings.UsersSnapshot. It fetches those documents from the server's Users
 * collection, adds them to DataProxy and removes the received names from the snapshot, so the next
 * run moves on to the next batch. Every third run also queues the most-searched statistics job on
 * the thread pool.
 */
using Alnofen.Core.HymnManagement;
using Alnofen.Core.ServerDatabase;
using Alnofen.Core.UserAnalytics;
using Alnofen.Helper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Alnofen.Core.LocalData
{
    public static class BackgroundWorker
    {

        public static event EventHandler AllUsersUpdated;
        public static Timer UpdateTimer;
        public static int DownloadItemsCount =20;
        public static int Count = 0;
        static BackgroundWorker()
        {
            // Because this is set up in the static constructor, the handler is wired when the
            // class is first used.
            UpdateTimer = new Timer(0, 2, 0, "update user timer");
            UpdateTimer.Elapsed += UpdateTimer_Elapsed;
        }
        private static void UpdateTimer_Elapsed(object sender, EventArgs e)
        {
            // The timer is stopped before the reload starts, and nothing in this class starts it
            // again.
            UpdateTimer.Stop();
            // Unwrap makes the continuation watch ReloadUsers' own task, so a fault after its
            // first await still reaches MyAnalytics.TrackCrash.
            Task.Factory.StartNew(() =>
            {
                return ReloadUsers();
            }
                    ).Unwrap().ContinueWith(task => MyAnalytics.TrackCrash(task.Exception), TaskContinuationOptions.OnlyOnFaulted);
        }
        private static void MigrateSomeUsers(List<Models.Users> users)
        {
            DataProxy.AddUsers(users);
            // Except keeps the snapshot order and also drops duplicate names. Names the server did
            // not return stay at the front and are requested again on the next run. For example,
            // 45 names with full responses give batches of 20, 20 and 5.
            Core.LocalData.AppSettings.UsersSnapshot =
              Core.LocalData.AppSettings.UsersSnapshot.Except(users.Select(x => x.DocumentName)).ToList();
        }

        public static async Task ReloadUsers()
        {
            Debug.Print("Starting a new run: Getting ids " + DateTime.Now.ToString("H:m:s:fff"));
            var allIds = AppSettings.UsersSnapshot.Take(DownloadItemsCount).ToList();
            Debug.Print("Got ids: Starting download of users... " + DateTime.Now.ToString("H:m:s:fff"));
            var allusers = await DatabaseOperation.GetDocumentsWithIdsServer<Models.Users>("Users", allIds);
            Debug.Print("Download complete: migrating... " + DateTime.Now.ToString("H:m:s:fff"));
            await Task.Run(() =>
            {
                MigrateSomeUsers(allusers);
            }
                );
            Debug.Print("Migration complete... " + DateTime.Now.ToString("H:m:s:fff"));
           
            // Count persists across runs, so the statistics job is queued on runs 3, 6, 9 and so
            // on.
            Count++;
            if (Count % 3 == 0)
            {
                System.Threading.ThreadPool.QueueUserWorkItem((o =>
                {
                    Core.UserAnalytics.SearchStatistics.OrganiseMostSearchedHymns(HymnManager.GetHymns());
                }));
            }
        }

    }
}
