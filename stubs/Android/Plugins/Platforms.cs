// Stand-in for the Android parts of plug-ins: Xamarin.Essentials.Platform (the activity that Essentials works with)
// and DIPS.Xamarin.UI.Android.Library (its keep-alive call, empty in the library too).
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        /// <summary>The activity on screen, as Essentials keeps it.</summary>
        public static Activity CurrentActivity { get; private set; }

        /// <summary>
        /// This stub only keeps the activity. Essentials also follows later activities through
        /// lifecycle callbacks.
        /// </summary>
        public static void Init(Activity activity, Bundle bundle)
        {
            CurrentActivity = activity;
        }

        public static void OnResume(Activity activity)
        {
            CurrentActivity = activity;
        }

        /// <summary>Essentials looks in new intents for its app actions; here shortcuts reach AppActions directly.</summary>
        public static void OnNewIntent(Intent intent)
        {
        }

        /// <summary>Essentials completes its pending permission requests; here requests are answered when asked.</summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }
    }
}

namespace DIPS.Xamarin.UI.Android
{
    public static class Library
    {
        public static void Initialize()
        {
        }
    }
}
