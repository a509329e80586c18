/*
 * Holds the current user's profile in memory, records each like, search and view both on that
 * profile and through HymnManager, and saves the profile to local settings after every such
 * change. A 30-second timer drives repeated uploads of local changes to the server:
 * RegisterInitUse does the first upload and starts the timer, and each tick re-arms it after
 * uploading.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alnofen.Core.HymnManagement;
using Alnofen.Core.LocalData;
using Alnofen.Helper;
using Alnofen.Models;
using Xamarin.Forms;

namespace Alnofen.Core.UserManagement
{
    public static class UserManager
    {
        #region constructor

        /// <summary>
        /// This timer fires once per start because it stops itself before raising Elapsed; the
        /// handler below restarts it after each upload.
        /// </summary>
        private static Timer UploadDataTimer = new Timer(0, 30, 0, "remoteUploadTimer");


        static UserManager()
        {
            MainUser = AppSettings.UserInfo;
            UploadDataTimer.Elapsed += UploadDataTimer_Elapsed;
        }

        #endregion constructor

        private static void DataProxy_InformationLoaded(object sender, EventArgs e)
        {
        }

        private static async void UploadDataTimer_Elapsed(object sender, EventArgs e)
        {
            // While the app is paused the timer is not restarted, so uploads stay stopped until
            // StartUploadTiming is called again.
            if (App.AppPaused)
            {
                return;
            }

            try
            {
                await UpdateRemoteMainUser();
                StartUploadTiming();
            }
            catch (Exception ex)
            {
                // When the upload throws, the timer is not restarted either; the error only goes
                // to crash tracking.
                MyAnalytics.TrackCrash(ex);
            }
        }

        public static void StartUploadTiming()
        {
            UploadDataTimer.start();
        }

        public static void StopUploadTiming()
        {
            UploadDataTimer.Stop();
        }

        public static Users DefaultUser
        {
            get => AppSettings.UserRemoteInfo;
        }

        public static Users MainUser { get; set; }

        public static void UpdateLocalMainUser()
        {
            AppSettings.UserInfo = MainUser;
        }

        private static void InvokeUsageStats()
        {
        }

        public static bool IsCurrentUserInDatabase()
        {
            return true;
        }

        /// <summary>
        /// Returns the like count as a short display string paired with the exact count. Integer
        /// division truncates: 1,500 gives "1k", 2,750,000 gives "2M", and 999 stays "999". The id
        /// must match a loaded hymn, because List.Find returns null otherwise and reading Likes
        /// then throws.
        /// </summary>
        public static KeyValuePair<object, object> GetLoveCount(string id)
        {
            long likes = 0;
            //hymn with id
            likes = HymnManager.GetHymns().Find(x => x.Identifier == id).Likes;

            long cleanlikes = likes;
            string Likes;

            if (likes > 999 && likes <= 999999)
            { //Kilos
                likes /= 1000;
                Likes = $"{likes}k";
            }
            else if (likes > 999999)
            
            { //Megas
                likes /= 1000000;
                Likes = $"{likes}M";
            }
            else
            {
                Likes = likes.ToString();
            }

            return new KeyValuePair<object, object>(Likes, cleanlikes);
        }

        /// <summary>
        /// Registers the First App Launch
        /// </summary>
        public static async void RegisterInitUse()
        {
            MainUser = AppSettings.UserInfo;
            // If the stored profile has no ViewNums, an empty map is created so AddViewcount can
            // add to it.
            if (MainUser.ViewNums == null)
            {
                MainUser.ViewNums = new Dictionary<string, long>();
            }

            var id = await CurrentDeviceId();
            // The device id is stored only while the profile still holds an empty string, and the
            // profile is then saved locally.
            if (MainUser.DeviceId == "")
            {
                MainUser.DeviceId = id;
                UpdateLocalMainUser();
            }

            // The upload runs before the timer starts, so the first remote update does not wait 30
            // seconds.
            await UpdateRemoteMainUser();
            StartUploadTiming();
        }

        private static async Task UpdateRemoteMainUser()
        {
            if (App.AppPaused)
            {
                return;
            }

            await HymnManager.UpdateLocalChangesToServer();
        }

        public static async Task<string> CurrentDeviceId()
        {
            return await DependencyService.Get<Services.IDeviceInfo>().GetDeviceId();
        }

        public static void AddLike(string id)
        {
            // The local list changes first, then HymnManager records the like, then the profile is
            // saved.
            MainUser.Likes.Add(id);
            HymnManager.RecordLike(id);
            UpdateLocalMainUser();
        }

        public static void RemoveLike(string id)
        {
            MainUser.Likes.Remove(id);
            HymnManager.RecordDisLike(id);
            UpdateLocalMainUser();
        }

        public static void AddSearchcount(string id)
        {
            long searches = 0;
            //searches for this particular hymn
            if (MainUser.SearchNums.TryGetValue(id, out searches))
            {
                searches++;
                MainUser.SearchNums[id] = searches;
            }
            else
            {
                Console.WriteLine("Key = " + id + " is not found.");
                searches++;
                MainUser.SearchNums.Add(id, searches);
            }

            HymnManager.RecordSearch(id);
            UpdateLocalMainUser();
        }

        public static void AddViewcount(string id)
        {
            long views = 0;
            // Same counting as AddSearchcount, applied to ViewNums.
            if (MainUser.ViewNums.TryGetValue(id, out views))
            {
                views++;
                MainUser.ViewNums[id] = views;
            }
            else
            {
                Console.WriteLine("Key = " + id + " is not found.");
                views++;
                MainUser.ViewNums.Add(id, views);
            }

            HymnManager.RecordView(id);
            UpdateLocalMainUser();
        }

        #region Scoreboard

        public static event EventHandler<List<Users>> AllUsersHaveBeenLoaded;

        #endregion Scoreboard
    }
}
