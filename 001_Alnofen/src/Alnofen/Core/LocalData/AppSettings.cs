/*
 * Persists app state through Xamarin.Essentials Preferences, each value under a key equal to its
 * property's name. Collections, user records, dates and the NewAppUpdate flag go through
 * JsonSerialize and are stored as strings. Theme, purchase, version, usage and rating values use
 * Preferences' own string, bool and int overloads. Every JSON getter reads and parses the stored
 * text on each access. It substitutes an empty or default value when the key is absent or parsing
 * yields null, so the collection-typed properties never return null. Only the setters write, so a
 * change made to a returned object is kept only after the whole value is assigned back, as
 * BackgroundWorker does with UsersSnapshot.
 */
using Alnofen.Helper;
using Alnofen.Models;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;

namespace Alnofen.Core.LocalData
{
    /// <summary>
    /// The class is static and holds no fields, so all callers share one store and every read or
    /// write goes straight to Preferences.
    /// </summary>
    public static class AppSettings
    {
        /// <summary>
        /// Stored list of notification strings. After ClearSavedNotifications deletes the key, this
        /// getter returns a new empty list.
        /// </summary>
        public static List<String> SavedNotifications
        {
            get
            {
                // Because of the ContainsKey check, the empty-string default passed to Get below
                // is never the source of the parsed text. A missing key falls through to the empty
                // list at the end instead.
                if(Preferences.ContainsKey("SavedNotifications"))
                {
                    List<String> Data = JsonSerialize.Deserialize<List<String>>(Preferences.Get("SavedNotifications", ""));
                    // A null parse result is handled the same way as a missing key, so callers
                    // always get a list they can add to.
                    if (Data != null)
                    {
                        return Data;
                    }
                    else
                    {
                        return new List<string>();
                    }

                }
                return new List<string>();
            }
            set
            {
                // Overwrites the whole stored list; nothing here merges the new value with what
                // was saved before.
                string Data = JsonSerialize.Serialize<List<String>>(value);
                Preferences.Set("SavedNotifications", Data);
            }
        }

        /// <summary>
        /// Maps strings to long values. An absent key yields a fresh empty dictionary, so code can
        /// add entries and then assign the dictionary back to persist them.
        /// </summary>
        public static Dictionary<string, long> LocalLikes
        {
            get
            {
                if (Preferences.ContainsKey("LocalLikes"))
                {
                    Dictionary<string, long> Data = JsonSerialize.Deserialize<Dictionary<string, long>>(Preferences.Get("LocalLikes", ""));
                    if (Data != null)
                    {
                        return Data;
                    }
                    else
                    {
                        return new Dictionary<string, long>();
                    }

                }
                return new Dictionary<string, long>();
            }
            set
            {
                string Data = JsonSerialize.Serialize<Dictionary<string, long>>(value);
                Preferences.Set("LocalLikes", Data);
            }
        }

        /// <summary>
        /// Same read and write pattern as LocalLikes, kept under its own key.
        /// </summary>
        public static Dictionary<string, long> LocalSearches
        {
            get
            {
                if (Preferences.ContainsKey("LocalSearches"))
                {
                    Dictionary<string, long> Data = JsonSerialize.Deserialize<Dictionary<string, long>>(Preferences.Get("LocalSearches", ""));
                    if (Data != null)
                    {
                        return Data;
                    }
                    else
                    {
                        return new Dictionary<string, long>();
                    }

                }
                return new Dictionary<string, long>();
            }
            set
            {
                string Data = JsonSerialize.Serialize<Dictionary<string, long>>(value);
                Preferences.Set("LocalSearches", Data);
            }
        }

        /// <summary>
        /// Same read and write pattern as LocalLikes, kept under its own key.
        /// </summary>
        public static Dictionary<string, long> LocalViews
        {
            get
            {
                if (Preferences.ContainsKey("LocalViews"))
                {
                    Dictionary<string, long> Data = JsonSerialize.Deserialize<Dictionary<string, long>>(Preferences.Get("LocalViews", ""));
                    if (Data != null)
                    {
                        return Data;
                    }
                    else
                    {
                        return new Dictionary<string, long>();
                    }

                }
                return new Dictionary<string, long>();
            }
            set
            {
                string Data = JsonSerialize.Serialize<Dictionary<string, long>>(value);
                Preferences.Set("LocalViews", Data);
            }
        }

        /// <summary>
        /// Queue of user document names still to be fetched. BackgroundWorker.ReloadUsers reads up
        /// to DownloadItemsCount names from the front, then assigns back the list without the names
        /// it received. DataProxy.Start only reads its Count.
        /// </summary>
        public static List<String> UsersSnapshot
        {
            get
            {
                if (Preferences.ContainsKey("UsersSnapshot"))
                {
                    List<String> Data = JsonSerialize.Deserialize<List<String>>(Preferences.Get("UsersSnapshot", ""));
                    if (Data != null)
                    {
                        return Data;
                    }else
                    {
                        return new List<string>();
                    }
                    
                }
                return new List<string>();
            }
            set
            {
                string Data = JsonSerialize.Serialize<List<String>>(value);
                Preferences.Set("UsersSnapshot", Data);
            }
        }

        /// <summary>
        /// Stored hymn list. DataProxy's static constructor assigns this to its Hymns field, so
        /// hymn lookups have data before Start runs.
        /// </summary>
        public static List<Hymn> UpdatedHymns
        {
            get
            {
                if (Preferences.ContainsKey("UpdatedHymns"))
                {
                    List<Hymn> Data = JsonSerialize.Deserialize<List<Hymn>>(Preferences.Get("UpdatedHymns", ""));
                    if (Data != null)
                    {
                        return Data;
                    }
                    else
                    {
                        return new List<Hymn>();
                    }

                }
                return new List<Hymn>();
            }
            set
            {
                string Data = JsonSerialize.Serialize<List<Hymn>>(value);
                Preferences.Set("UpdatedHymns", Data);
            }
        }

        /// <summary>
        /// A missing key returns DateTime.MinValue with a zero offset, which is earlier than any
        /// real timestamp.
        /// </summary>
        public static DateTimeOffset UpdateHymnsLatestTime
        {
            get
            {
                if (Preferences.ContainsKey("UpdateHymnsLatestTime"))
                {
                    // Unlike the collection getters there is no null fallback here. A present key
                    // returns whatever value the stored text parses to.
                    DateTimeOffset Data = JsonSerialize.Deserialize<DateTimeOffset>(Preferences.Get("UpdateHymnsLatestTime", ""));
                    
                        return Data;
                }
                return new DateTimeOffset(new DateTime(), new TimeSpan());
            }
            set
            {
                string Data = JsonSerialize.Serialize<DateTimeOffset>(value);
                Preferences.Set("UpdateHymnsLatestTime", Data);
            }
        }

        /// <summary>
        /// Reads as DateTime.MinValue until it is first assigned.
        /// </summary>
        public static DateTime LatestCheckTime
        {
            get
            {
                if (Preferences.ContainsKey("LatestCheckTime"))
                {
                    DateTime Data = JsonSerialize.Deserialize<DateTime>(Preferences.Get("LatestCheckTime", ""));

                    return Data;
                }
                return new DateTime();
            }
            set
            {
                string Data = JsonSerialize.Serialize<DateTime>(value);
                Preferences.Set("LatestCheckTime", Data);
            }
        }

        /// <summary>
        /// DataProxy.UpdateHymns checks whether this value plus 23 hours is earlier than
        /// DateTime.Now. The MinValue default for a missing key makes that test pass the first time
        /// it runs.
        /// </summary>
        public static DateTime HymnLatestCheckTime
        {
            get
            {
                if (Preferences.ContainsKey("HymnLatestCheckTime"))
                {
                    DateTime Data = JsonSerialize.Deserialize<DateTime>(Preferences.Get("HymnLatestCheckTime", ""));

                    return Data;
                }
                return new DateTime();
            }
            set
            {
                string Data = JsonSerialize.Serialize<DateTime>(value);
                Preferences.Set("HymnLatestCheckTime", Data);
            }
        }

        /// <summary>
        /// Same storage and MinValue zero-offset default as UpdateHymnsLatestTime.
        /// </summary>
        public static DateTimeOffset UsersLatestTime
        {
            get
            {
                if (Preferences.ContainsKey("UsersLatestTime"))
                {
                    DateTimeOffset Data = JsonSerialize.Deserialize<DateTimeOffset>(Preferences.Get("UsersLatestTime", ""));
                    
                        return Data;
                }
                return new DateTimeOffset(new DateTime(), new TimeSpan());
            }
            set
            {
                string Data = JsonSerialize.Serialize<DateTimeOffset>(value);
                Preferences.Set("UsersLatestTime", Data);
            }
        }


        /// <summary>
        /// List of strings stored as JSON; an absent key or a null parse gives an empty list.
        /// </summary>
        public static List<String> FaverouriteGroupInfo
        {
            get
            {
                if (Preferences.ContainsKey("FaverouriteGroupInfo"))
                {
                    List<String> Data = JsonSerialize.Deserialize<List<String>>(Preferences.Get("FaverouriteGroupInfo", ""));
                    if (Data != null)
                    {
                        return Data;
                    }
                    else
                    {
                        return new List<string>();
                    }

                }
                return new List<string>();
            }
            set
            {
                string Data = JsonSerialize.Serialize<List<String>>(value);
                Preferences.Set("FaverouriteGroupInfo", Data);
            }
        }

        /// <summary>
        /// List of strings stored as JSON, with the same empty-list fallbacks as the other lists.
        /// </summary>
        public static List<String> DailyHymns
        {
            get
            {
                if (Preferences.ContainsKey("DailyHymns"))
                {
                    List<String> Data = JsonSerialize.Deserialize<List<String>>(Preferences.Get("DailyHymns", ""));
                    if (Data != null)
                    {
                        return Data;
                    }
                    else
                    {
                        return new List<string>();
                    }

                }
                return new List<string>();
            }
            set
            {
                string Data = JsonSerialize.Serialize<List<String>>(value);
                Preferences.Set("DailyHymns", Data);
            }
        }

        /// <summary>
        /// Stored as JSON text rather than as a native bool preference. It reads as true when the
        /// key has never been written, so the flag starts raised on a fresh install.
        /// </summary>
        public static bool NewAppUpdate
        {
            get
            {
                if (Preferences.ContainsKey("NewAppUpdate"))
                {
                   return JsonSerialize.Deserialize<bool>(Preferences.Get("NewAppUpdate", ""));
                }
                return true;
            }
            set
            {
                string Data = JsonSerialize.Serialize<bool>(value);
                Preferences.Set("NewAppUpdate", Data);
            }
        }

        /// <summary>
        /// Both fallbacks give an OnlineUsers with an empty AllUsers list and LoggedDate at
        /// DateTime.MinValue. DataProxy.UpdateOnlineUsers reads this object, replaces both fields
        /// and writes it back on each user change.
        /// </summary>
        public static OnlineUsers SavedOnlineUsers
        {
            get
            {
                if (Preferences.ContainsKey("SavedOnlineUsers"))
                {
                    OnlineUsers Data = JsonSerialize.Deserialize<OnlineUsers>(Preferences.Get("SavedOnlineUsers", ""));
                    if (Data == null)
                    {
                        Data = new OnlineUsers();
                        Data.AllUsers = new List<Users>();
                        Data.LoggedDate = new DateTime();
                        
                    }
                    return Data;

                }
                return new OnlineUsers { AllUsers=new List<Users>(), LoggedDate=new DateTime()};
            }
            set
            {
                string Data = JsonSerialize.Serialize<OnlineUsers>(value);
                Preferences.Set("SavedOnlineUsers", Data);
            }
        }

        /// <summary>
        /// Uses a key separate from UserInfo but has the same Users shape and the same defaults.
        /// </summary>
        public static Users UserRemoteInfo
        {
            get
            {
                if (Preferences.ContainsKey("UserRemoteInfo"))
                {
                    Users Data = JsonSerialize.Deserialize<Users>(Preferences.Get("UserRemoteInfo", ""));
                    // A stored record may come back without ViewNums, which is then filled with an
                    // empty dictionary. The record's other collections keep whatever was parsed,
                    // and any exception from this repair is caught and ignored.
                    try
                    {
                        if(Data!=null)
                        {
                            if(Data.ViewNums==null)
                            {
                                Data.ViewNums = new Dictionary<string, long>();
                            }
                        }
                    }
                    catch  {}

                    // A null parse yields a Users with every collection empty, the numbers at
                    // zero, the strings empty and LatestTime at DateTimeOffset's default. This
                    // matches the object returned below for a missing key.
                    if (Data == null)
                    {
                        Data = new Users();
                        Data.Likes = new List<string>();
                        Data.Score = 0;
                        Data.SearchNums = new Dictionary<string, long>();
                        Data.ViewNums = new Dictionary<string, long>();
                        Data.LatestTime = new DateTimeOffset();
                        Data.ContributionInfo = new List<PurchaseInfo>();
                        Data.ContriCoin = 0;
                        Data.UserMessage = "";
                        Data.DocumentName = "";
                        Data.DeviceId = "";
                        Data.Username = "";
                    }
                    return Data;
                }
                return new Users { Likes=new List<string>(), Score=0, SearchNums=new Dictionary<string, long>(), LatestTime = new DateTimeOffset(), ViewNums= new Dictionary<string, long>(), ContributionInfo=new List<PurchaseInfo>(), ContriCoin=0, UserMessage="" , DocumentName = "" , DeviceId = "" , Username = ""};
            }
            set
            {
                string Data = JsonSerialize.Serialize<Users>(value);
                Preferences.Set("UserRemoteInfo", Data);
            }
        }
        /// <summary>
        /// Same shape and defaults as UserRemoteInfo, but a stored record is returned as parsed,
        /// without the ViewNums repair.
        /// </summary>
        public static Users UserInfo
        {
            get
            {
                if (Preferences.ContainsKey("UserInfo"))
                {
                    Users data = JsonSerialize.Deserialize<Users>(Preferences.Get("UserInfo", ""));
                    if (data == null)
                    {
                        data = new Users();
                        data.Likes = new List<string>();
                        data.Score = 0;
                        data.ContriCoin = 0;
                        data.SearchNums = new Dictionary<string, long>();
                        data.ViewNums = new Dictionary<string, long>();
                        data.LatestTime = new DateTimeOffset();
                        data.ContributionInfo = new List<PurchaseInfo>();
                        data.DocumentName = "";
                        data.UserMessage = "";
                        data.DeviceId = "";
                        data.Username = "";
                        
                    }
                    return data;

                }
                return new Users { Likes = new List<string>(),Score=0, ContriCoin=0,SearchNums=new Dictionary<string, long>(), LatestTime = new DateTimeOffset(), ViewNums=new Dictionary<string, long>(), ContributionInfo=new List<PurchaseInfo>(), DocumentName="", DeviceId="", UserMessage="", Username="" };
            }
            set
            {
                string data = JsonSerialize.Serialize<Users>(value);
                Preferences.Set("UserInfo", data);
            }
        }

        /// <summary>
        /// List of long values stored as JSON; an absent key or a null parse gives an empty list.
        /// </summary>
        public static List<long> SeenUpdateSlidesList
        {
            get
            {
                if (Preferences.ContainsKey("SeenUpdateSlidesList"))
                {
                    List<long> data = JsonSerialize.Deserialize<List<long>>(Preferences.Get("SeenUpdateSlidesList", ""));
                    if (data == null)
                    {
                        return new List<long>();
                    }
                    return data;
                }
                return new List<long>();
            }
            set
            {
                string data = JsonSerialize.Serialize<List<long>>(value);
                Preferences.Set("SeenUpdateSlidesList", data);
            }
        }

        /// <summary>
        /// Deletes the key rather than storing an empty list; the getter treats both cases the same
        /// way.
        /// </summary>
        public static void ClearSavedNotifications()
        {
            Preferences.Remove("SavedNotifications");
        }

        /// <summary>
        /// Native string preference; an empty string means no value has been saved.
        /// </summary>
        public static String CurrentTheme
        {
            get
            {
                return Preferences.Get("CurrentTheme", "");
            }
            set
            {
                Preferences.Set("CurrentTheme", value);
            }
        }

        /// <summary>
        /// Native bool preference that reads as true until set otherwise.
        /// </summary>
        public static bool VerseOfTheDayEnabled
        {
            get
            {
                return Preferences.Get("VerseOfTheDayEnabled", true);
            }
            set
            {
                Preferences.Set("VerseOfTheDayEnabled", value);
            }
        }

        /// <summary>
        /// Native string preference; an empty string means nothing has been recorded.
        /// </summary>
        public static String LocalInAppPurchaseStatus
        {
            get
            {
                return Preferences.Get("LocalInAppPurchaseStatus", "");
            }
            set
            {
                Preferences.Set("LocalInAppPurchaseStatus", value);
            }
        }

        /// <summary>
        /// Native string preference; an empty string means nothing has been recorded.
        /// </summary>
        public static String LocalInterstitialAdsRemovalPurchase
        {
            get
            {
                return Preferences.Get("LocalInterstitialAdsRemovalPurchase", "");
            }
            set
            {
                Preferences.Set("LocalInterstitialAdsRemovalPurchase", value);
            }
        }

        /// <summary>
        /// Native string preference; an empty string means no version has been stored yet.
        /// </summary>
        public static String CurrentInstalledAppVersion
        {
            get
            {
                return Preferences.Get("CurrentInstalledAppVersion", "");
            }
            set
            {
                Preferences.Set("CurrentInstalledAppVersion", value);
            }
        }

        public static int AppUsageCount
        {
            get
            {
                // Any exception thrown while reading this key is turned into 0, so callers always
                // get a number.
                try
                {
                    return Preferences.Get("AppUsageCount", 0);
                }catch
                {
                    return 0;
                }
            }
            set
            {
                Preferences.Set("AppUsageCount", value);
            }
        }
        /// <summary>
        /// Native bool preference that reads as false until set.
        /// </summary>
        public static bool AppRatedInStore
        {
            get
            {
                return Preferences.Get("AppRatedInStore", false);
            }
            set
            {
                Preferences.Set("AppRatedInStore", value);
            }
        }
    }
}
