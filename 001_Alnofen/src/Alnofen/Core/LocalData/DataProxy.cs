/*
 * Holds the hymn catalogue and the downloaded user records in memory for the rest of the app.
 * Start loads hymns through HymnManager, downloading them first if none exist locally. It then
 * builds a numerically sorted and an alphabetically sorted copy, sets IsInfoLoaded and raises
 * InformationLoaded. User records arrive through AddUser or AddUsers, which replace any record
 * with the same DocumentName, and each change is written to AppSettings.SavedOnlineUsers.
 * SemiNumericComparer orders hymn identifiers so that numeric ones sort by value, ahead of text
 * ones.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Alnofen.Core.HymnManagement;
using Alnofen.Core.ServerDatabase;
using Alnofen.Core.UserAnalytics;
using Alnofen.Helper;
using Alnofen.Models;

namespace Alnofen.Core.LocalData
{
    public static class DataProxy
    {

        /// <summary>
        /// Set from AppSettings.UpdatedHymns in the static constructor and replaced with
        /// HymnManager's list in Start. All the lookup methods below search this list.
        /// </summary>
        private static List<Hymn> Hymns = new List<Hymn>();
        /// <summary>
        /// The sorted lists built by Start. The getters return these lists themselves rather than
        /// copies, unlike GetRawHymns.
        /// </summary>
        private static List<Hymn> AlphaHymns = new List<Hymn>();
        private static List<Hymn> NumericHymns = new List<Hymn>();

        private static List<Users> AllUsers { get; set; }
        private static List<Users> TempAllUsers { get; set; }
        /// <summary>
        /// This flag is true while AddUser or UpdateUser changes AllUsers. During that time
        /// GetAllUsers copies TempAllUsers, the latest snapshot of the list, instead.
        /// </summary>
        private static bool UsersListBusy = false;
        public static event EventHandler AllUsersUpdated;
        /// <summary>
        /// Returns a new list on each call, so callers can change it without touching the stored
        /// list, though the Users objects inside are shared.
        /// </summary>
        public static List<Users> GetAllUsers()
        {
            if (UsersListBusy)
            {
                return new List<Users>(TempAllUsers);
            }
            else
            {
                return new List<Users>(AllUsers);
            }
        }

        public static void AddUser(Users user)
        {
            // Records are matched by DocumentName, and a match is replaced in place, so adding the
            // same document twice keeps only one entry.
            var index = AllUsers.FindIndex(x => x.DocumentName == user.DocumentName);
            if(index!=-1)
            {
                UpdateUser(user, index);
                return;
            }
            UsersListBusy = true;
            AllUsers.Add(user);
            TempAllUsers = new List<Users>(AllUsers);
            // The store is rewritten after each single user, so AddUsers with 20 users writes
            // SavedOnlineUsers 20 times.
            UpdateOnlineUsers(AllUsers);
            UsersListBusy = false;
        }

        public static void AddUsers(List<Users> users)
        {
            foreach (var user in users)
            {
                AddUser(user);
            }
        }

        private static void UpdateUser(Users user, int index)
        {
            UsersListBusy = true;
            AllUsers[index] = user;
            TempAllUsers = new List<Users>(AllUsers);
            UpdateOnlineUsers(new List<Users>(AllUsers));
            UsersListBusy = false;
        }
        private static Timer UserUpdateTimer;
        /// <summary>
        /// A background hymn update runs only when the last hymn check is more than this many hours
        /// old.
        /// </summary>
        private static int HoursToUpdateData = 23;

        private static void UpdateOnlineUsers(List<Users> allusers)
        {
            // Reads the stored object, swaps in the new list and timestamp, and writes the whole
            // object back.
            try
            {
                var ONU = LocalData.AppSettings.SavedOnlineUsers;
                ONU.AllUsers = allusers;
                ONU.LoggedDate = DateTime.Now;
                LocalData.AppSettings.SavedOnlineUsers = ONU;

            }
            catch
            {
                // When storing fails, the timer is started; its handler stops it and calls this
                // method again with the current AllUsers.
                UserUpdateTimer.start();
            }
        }

        public static event EventHandler InformationLoaded;
        public static bool IsInfoLoaded { get; private set; } = false;

        static DataProxy()
        {
            UserUpdateTimer = new Timer(1, 2, 0, "updating user timer");
            UserUpdateTimer.Elapsed += UserUpdateTimer_Elapsed;
            AllUsers = new List<Users>();
            TempAllUsers = new List<Users>();
            // Until Start runs, lookups use the hymns last stored in settings.
            Hymns = AppSettings.UpdatedHymns;
        }

        private static ObservableCollection<Hymn> TheHymns = new ObservableCollection<Hymn>();
        public static void Initialise()
        { }
        private static void UserUpdateTimer_Elapsed(object sender, EventArgs e)
        {
            UserUpdateTimer.Stop();
            UpdateOnlineUsers(AllUsers);
        }

        public static async Task<bool> Start()
        {
            int latestUsersCount = AppSettings.UsersSnapshot.Count;
              
            // With no local hymns, the download is awaited behind a loading message. Otherwise the
            // stored hymns are used at once and UpdateHymns runs on the thread pool.
            if (!HymnManager.HasHymns())
            {
                Helper.UserDiologs.ShowLoading("Setting up App for first-time use, please wait...");
                await HymnManager.UpdateHymns();
                
                Hymns = HymnManager.GetHymns();
            }
            else
            {
                Hymns = HymnManager.GetHymns();
                System.Threading.ThreadPool.QueueUserWorkItem((o => {
                    UpdateHymns();
                }    ));
            }
            
            // Checked a second time because the download may have produced nothing. In that case
            // Start returns false without building the sorted lists or raising InformationLoaded.
            if (!HymnManager.HasHymns())
            {
                return false;
            }

            // Both sorted lists start as copies, so sorting them never reorders Hymns itself.
            NumericHymns = new List<Hymn>(Hymns);
            AlphaHymns = new List<Hymn>(Hymns);

            SortAlphabetical();
            SortNumerical();

            IsInfoLoaded = true;
            Debug.Print("Completed loading dataproxy information");
            // Raised with a null sender and null arguments.
            InformationLoaded?.Invoke(null, null);
            return true;
        }

        private static async void UpdateHymns()
        {
            // Example: a last check at 10:00 plus 23 hours gives 09:00 the next day, so a call at
            // 09:30 downloads again while one at 08:00 does not.
            if(AppSettings.HymnLatestCheckTime.AddHours(HoursToUpdateData) < DateTime.Now)
            {
                await HymnManager.UpdateHymns();
                Helper.MyAnalytics.TrackEvent("Downloading new updated hymns");
            }
        }

        public static String GetSongTitle(String SongIdentifier)
        {
            int index = Hymns.FindIndex(x => x.Identifier == SongIdentifier);
            if (index != -1)
            {
                return Hymns[index].Title;
            }
            // An empty string means no hymn has that identifier.
            return "";
        }

        public static Hymn GetHymnWithIdentifier(string SongNumber)
        {
            var index = Hymns.FindIndex(i => i.Identifier == SongNumber);
            if (index != -1)
            {
                return Hymns[index];
            }
            // When nothing matches, the first hymn is returned, so Hymns must not be empty here.
            return Hymns[0];
        }

        public static Hymn GetHymnWithNumber(int number)
        {
            var index = Hymns.FindIndex(i => i.Number == number);
            if (index != -1)
            {
                return Hymns[index];
            }
            // Same first-hymn fallback as GetHymnWithIdentifier, with the same need for a
            // non-empty list.
            return Hymns[0];
        }

        public static List<Hymn> GetHymnList()
        {
            return NumericHymns;
        }

        public static List<Hymn> GetAlphabeticalHymns()
        {
            return AlphaHymns;
        }

        public static List<Hymn> GetNumericalHymns()
        {
            return NumericHymns;
        }

        public static void SortNumerical()
        {
            // OrderBy builds a new list and keeps the earlier order among equal identifiers.
            NumericHymns = NumericHymns.OrderBy(x => x.Identifier , new SemiNumericComparer()).ToList();
        }

        public static void SortAlphabetical()
        {
            // Sorts in place using string.CompareTo, which is culture-sensitive, and List.Sort may
            // leave equal titles in any order.
            AlphaHymns.Sort(delegate (Hymn p, Hymn q) { return p.Title.CompareTo(q.Title); });
        }

        public static List<Hymn> GetRawHymns()
        {
            return new List<Hymn>(Hymns);
        }
    }

    public class SemiNumericComparer : IComparer<string>
    {
        /// <summary>
        /// Determines whether the string is a number.
        /// </summary>
        public static bool IsNumeric(string value)
        {
            return int.TryParse(value, out _);
        }

        /// <summary>
        /// Compares the specified values.
        /// </summary>
        public int Compare(string s1, string s2)
        {
            bool s1Numeric = IsNumeric(s1);
            bool s2Numeric = IsNumeric(s2);

            // Example: "9" and "10" both parse, so 9 < 10 gives -1, whereas a plain string
            // comparison would put "10" first.
            if (s1Numeric && s2Numeric)
            {
                var d1 = Convert.ToInt32(s1);
                var d2 = Convert.ToInt32(s2);

                if (d1 > d2)
                    return 1;

                else if (d1 < d2)
                    return -1;

                else
                    return 0;
            }

            if (s1Numeric)
                return -1;   //numbers are always before words
            if (s2Numeric)
                return 1;



            // Neither value parses, so the strings are compared ignoring case with the invariant
            // culture; "abc" and "ABC" therefore give 0.
            return string.Compare(
                    s1, s2,
                    true, CultureInfo.InvariantCulture
                );
        }
    }
}
