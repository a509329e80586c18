/*
 * Central table of platform-specific identifiers and fixed strings used across the app. Each
 * platform-switched property reads Device.RuntimePlatform on every get and returns the iOS or
 * Android string. On any other platform it falls back to an empty string, so callers must handle
 * that result. The constants below hold store purchase codes, social-profile ID/URL pairs, image
 * file names and song-number bounds. GotoPreviousPage walks back through the page history kept in
 * AppShell.PastPages.
 */
using System.Linq;
using Xamarin.Forms;

namespace Alnofen.Helper
{
    /// <summary>
    /// Every member is static, so there is no per-instance state. UseInternalStorage is the only
    /// field that is not a constant or a computed property.
    /// </summary>
    public static class  Common
    {
        /// <summary>
        /// Mutable and shared across the whole process; it starts false and nothing in this class
        /// changes it.
        /// </summary>
        public static bool UseInternalStorage = false;

        /// <summary>
        /// The value is not cached: the platform check runs on every get, so the result always
        /// matches the platform the app is running on.
        /// </summary>
        public static string CategoryTopicUnitID
        {
            get
            {
                // Branch order does not matter, since RuntimePlatform holds exactly one platform
                // name.
                if (Device.RuntimePlatform == Device.iOS) //apple ad unit ID //iOS
                {
                    return "IOS_CATEGORY_TOPIC_AD_UNIT_ID";
                }
                else if (Device.RuntimePlatform == Device.Android) //android ID / Android
                {
                    return "ANDROID_CATEGORY_TOPIC_AD_UNIT_ID";
                }

                // Reached on any platform other than iOS or Android, for example a UWP host, which
                // gets an empty unit ID.
                return "";
            }
        }

        /// <summary>
        /// Same switch shape as CategoryTopicUnitID, with only the returned strings changing. A
        /// change to the selection rule must be repeated in every property of this kind.
        /// </summary>
        public static string AboutUnitID
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    return "IOS_ABOUT_AD_UNIT_ID";
                }
                else if (Device.RuntimePlatform == Device.Android)
                {
                    return "ANDROID_ABOUT_AD_UNIT_ID";
                }

                return "";
            }
        }

        public static string HymnOfTheDayUnitID
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    return "IOS_HYMN_OF_THE_DAY_AD_UNIT_ID";
                }
                else if (Device.RuntimePlatform == Device.Android)
                {
                    return "ANDROID_HYMN_OF_THE_DAY_AD_UNIT_ID";
                }

                return "";
            }
        }

        public static string CategoryUnitID
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    return "IOS_CATEGORY_AD_UNIT_ID";
                }
                else if (Device.RuntimePlatform == Device.Android)
                {
                    return "ANDROID_CATEGORY_AD_UNIT_ID";
                }

                return "";
            }
        }

        public static string GameBannerUnitID
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    return "IOS_GAME_BANNER_AD_UNIT_ID";
                }
                else if (Device.RuntimePlatform == Device.Android)
                {
                    return "ANDROID_GAME_BANNER_AD_UNIT_ID";
                }

                return "";
            }
        }

        /// <summary>
        /// Unlike the production rewarded ID below, this test variant has no iOS value: the iOS
        /// branch and the fallback both return an empty string.
        /// </summary>
        public static string GameRewardedTestUnitID
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    return "";
                }
                else if (Device.RuntimePlatform == Device.Android)
                {
                    // A fixed literal kept apart from GameRewardedUnitID, so each caller picks the
                    // test or production unit explicitly.
                    return "ca-app-pub-3940256099942544/5224354917";
                }

                return "";
            }
        }

        /// <summary>
        /// Production rewarded IDs exist for both platforms, unlike the test variant above.
        /// </summary>
        public static string GameRewardedUnitID
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    return "IOS_GAME_REWARDED_AD_UNIT_ID";
                }
                else if (Device.RuntimePlatform == Device.Android)
                {
                    return "ANDROID_GAME_REWARDED_AD_UNIT_ID";
                }

                return "";
            }
        }

        public static string FavouriteUnitID
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS) //apple ad unit ID //iOS
                {
                    return "IOS_FAVOURITE_AD_UNIT_ID";
                }
                else if (Device.RuntimePlatform == Device.Android) //android ID / Android
                {
                    return "ANDROID_FAVOURITE_AD_UNIT_ID";
                }

                return "";
            }
        }

        /// <summary>
        /// The interstitial placement, matched by name to StoreAdsInterstitialRemovalPurchaseCode
        /// further down.
        /// </summary>
        public static string InterstitialUnitID
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    return "IOS_INTERSTITIAL_AD_UNIT_ID";
                }
                else if (Device.RuntimePlatform == Device.Android)
                {
                    return "ANDROID_INTERSTITIAL_AD_UNIT_ID";
                }

                return "";
            }
        }

        public static string SearchUnitID
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS) //apple ad unit ID //iOS
                {
                    return "IOS_SEARCH_AD_UNIT_ID";
                }
                else if (Device.RuntimePlatform == Device.Android) //android ID / Android
                {
                    return "ANDROID_SEARCH_AD_UNIT_ID";
                }

                return "";
            }
        }

        public static string SettingUnitID
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    return "IOS_SETTING_AD_UNIT_ID";
                }
                else if (Device.RuntimePlatform == Device.Android)
                {
                    return "ANDROID_SETTING_AD_UNIT_ID";
                }

                return "";
            }
        }

        public static string ListViewUnitID
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS) //apple ad unit ID //iOS
                {
                    return "IOS_LIST_VIEW_AD_UNIT_ID";
                }
                else if (Device.RuntimePlatform == Device.Android) //android ID / Android
                {
                    return "ANDROID_LIST_VIEW_AD_UNIT_ID";
                }

                return "";
            }
        }

        public static string SongViewUnitID
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS) //apple ad unit ID //iOS
                {
                    return "IOS_SONG_VIEW_AD_UNIT_ID";
                }
                else if (Device.RuntimePlatform == Device.Android) //android ID / Android
                {
                    return "ANDROID_SONG_VIEW_AD_UNIT_ID";
                }

                return "";
            }
        }

        /// <summary>
        /// Returns an app-level identifier rather than a unit identifier, but uses the same
        /// platform switch.
        /// </summary>
        public static string BannerAppId
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS) 
                {
                    return "IOS_ADMOB_APP_ID";  
                }
                else if (Device.RuntimePlatform == Device.Android)
                {
                    return "ANDROID_ADMOB_APP_ID";  
                }

                return "";
            }
        }

        /// <summary>
        /// Test banner units exist for both platforms, unlike the rewarded test ID, which is
        /// Android-only.
        /// </summary>
        public static string BannerTestUnitsId
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS) 
                {
                    return "ca-app-pub-3940256099942544/2934735716";  
                }
                else if (Device.RuntimePlatform == Device.Android)
                {
                    return "ca-app-pub-3940256099942544/6300978111";  
                }

                return "";
            }
        }

        public static string FeedbackViewUnitID
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS) //apple ad unit ID //iOS
                {
                    return "IOS_FEEDBACK_VIEW_AD_UNIT_ID";
                }
                else if (Device.RuntimePlatform == Device.Android) //android ID / Android
                {
                    return "ANDROID_FEEDBACK_VIEW_AD_UNIT_ID";
                }

                return "";
            }
        }

        public static string TipDevelopersViewUnitID
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS) //apple ad unit ID //iOS
                {
                    return "IOS_TIP_DEVELOPERS_VIEW_AD_UNIT_ID";
                }
                else if (Device.RuntimePlatform == Device.Android) //android ID / Android
                {
                    return "ANDROID_TIP_DEVELOPERS_VIEW_AD_UNIT_ID";
                }

                return "";
            }
        }

        /// <summary>
        /// The AdId for the NativeAds
        /// </summary>
        public static string NativeAdUnitId
        {
            // Checks Android before iOS, the reverse of the other properties. The result is the
            // same because only one branch can match.
            get
            {
                if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.Android)
                {
                    return "ANDROID_NATIVE_AD_UNIT_ID";
                }
                else if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
                {
                    return "IOS_NATIVE_AD_UNIT_ID";
                }
                return "";
            }
        }

        /// <summary>
        /// async void: callers cannot await it. Code that runs right after the call may see
        /// PastPages before the last entry is removed, and any exception from Goto never reaches
        /// the caller.
        /// </summary>
        public static async void GotoPreviousPage()
        {
            // Debug here resolves to this project's Alnofen.Helper.Debug, not System.Diagnostics.
            Debug.Print("Current page count = " + AppShell.PastPages.Count.ToString());
            // With an empty history the method returns without navigating.
            if (AppShell.PastPages.Count > 0)
            {
                // Navigates to the newest entry first and removes it only after the await
                // completes. For example, with history [A, B] it goes to B and leaves [A].
                await AppShell.Goto("///" + AppShell.PastPages.Last());
                // If Goto throws, this line is skipped and the entry stays in the list.
                AppShell.PastPages.RemoveAt(AppShell.PastPages.Count - 1);
                Debug.Print("Previous page count = " + AppShell.PastPages.Count.ToString());
            }
        }

        /// <summary>
        /// Stores and In-App
        /// </summary>
        public const string IOS_StoreAppID = "IOS_STORE_APP_ID";
        /// <summary>
        /// Stores and In-App
        /// </summary>
        public const string Android_StoreAppID = "com.companyname.CrossApp";
        /// <summary>
        /// Stores and In-App
        /// </summary>
        public const string Android_StoreAppIDFull = "https://play.google.com/store/apps/details?id=com.companyname.CrossApp";
        /// <summary>
        /// Stores and In-App
        /// </summary>
        public const string AppDownloadLink = "https://onelink.to/alnofen.selradex";

        /// <summary>
        /// Stores and In-App
        /// </summary>
        public const string StoreAdsBannerRemovalPurchaseCode = "adremoval";
        /// <summary>
        /// Stores and In-App
        /// </summary>
        public const string StoreAdsInterstitialRemovalPurchaseCode = "interstitialadremoval";

        /// <summary>
        /// Stores and In-App /Huawei Devices doesnt have Google Play Store/
        /// </summary>
        public const string HuaweiDeviceName = "HUAWEI"; 

        /// <summary>
        /// Each coin amount has a one-time purchase code and a subscription code. The amount
        /// appears in both the constant name and the string, in steps from 7 up to 100.
        /// </summary>
        public const string Store7ContriCoinsPurchaseCode = "7contributioncoins";
        public const string Store7ContriCoinsSubscribeCode = "7contributionsubscoins";

        public const string Store20ContriCoinsPurchaseCode = "20contributioncoins";

        public const string Store20ContriCoinsSubscribeCode = "20contributionsubscoins";

        public const string Store40ContriCoinsPurchaseCode = "40contributioncoins";

        public const string Store40ContriCoinsSubscribeCode = "40contributionsubscoins";

        public const string Store60ContriCoinsPurchaseCode = "60contributioncoins";

        public const string Store60ContriCoinsSubscribeCode = "60contributionsubscoins";

        public const string Store80ContriCoinsPurchaseCode = "80contributioncoins";

        public const string Store80ContriCoinsSubscribeCode = "80contributionsubscoins";

        public const string Store100ContriCoinsPurchaseCode = "100contributioncoins";

        public const string Store100ContriCoinsSubscribeCode = "100contributionsubscoins";

        /// <summary>
        /// File names for the filled and outlined star images.
        /// </summary>
        public const string FullStarImage = "ic_star_black_24dp.png";
        public const string EmptyStarImage = "ic_star_border_black_24dp.png";
        public const string PlayImage = "";
        public const string PauseImage = "";
        public const string ShareImage = "";

        /// <summary>
        /// Each ID/URL pair matches the parameters of DeviceUtility's OpenTwitter, OpenFB and
        /// OpenInsta. Those methods put the ID into the app deep link and use the URL as the
        /// browser fallback.
        /// </summary>
        public const string TwitterUserID = "TWITTER_USER_ID";
        public const string TwitterUserUrl = "https://twitter.com/SelraDex";
        public const string FbUserID = "FACEBOOK_PAGE_ID";
        public const string FbUserUrl = "https://www.facebook.com/AlnofenTsaSione.SelraDex/";
        public const string InstaUserID = "selradex_";
        public const string InstaUserUrl = "https://www.instagram.com/selradex_/";

        /// <summary>
        /// Both bounds are strings, so callers must parse them before comparing them as numbers.
        /// Compared as text, "450" sorts before "5".
        /// </summary>
        public const string lastSongNum = "450";
        public const string FirstSongNum = "1";
    }
}
