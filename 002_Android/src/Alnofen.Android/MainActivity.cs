/*
 * Android entry activity that boots the Xamarin.Forms app: it sets the toolbar and tab layouts,
 * publishes itself and its content resolver through static members, and initializes dialogs,
 * mobile ads, Xamarin.Essentials and Forms before loading the App and starting native ad loading.
 * The intent that starts the activity, and any later one delivered to the running single-top
 * instance, goes to the local notification library. Resume events and permission results are
 * forwarded to Xamarin.Essentials.
 */
using Android;
using Android.App;
using Android.OS;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using DIPS.Xamarin.UI.Android;
using Acr.UserDialogs;
using Android.Gms.Ads;
using Android.Gms.Ads.Initialization;
using Alnofen.Droid.Ads;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Plugin.LocalNotificationLibrary;
using Plugin.LocalNotificationLibrary.MyAndroid;
using Alnofen.Droid.Ads.NativeAdvanced;

namespace Alnofen.Droid
{
    [IntentFilter(new[] { "ACTION_XE_APP_ACTION" }, Categories = new[] { "android.intent.category.DEFAULT" })]
    [Activity(Label = "Alnofen", Icon = "@mipmap/ic_launcher", RoundIcon = "@mipmap/ic_launcher",
        LaunchMode = LaunchMode.SingleTop, ScreenOrientation = ScreenOrientation.Portrait,
        Theme = "@style/MyTheme.Splash", MainLauncher = true,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize)]
    public class MainActivity : FormsAppCompatActivity
    {

        // Set in OnCreate, so it stays null until the activity has been created once.
        public static Android.Content.ContentResolver MyContentResolver { get; private set; }
        public static MainActivity MyMainActivity;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Assigned before base.OnCreate so the Forms activity has its toolbar and tab layouts
            // when it sets up.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;
            MyContentResolver = ContentResolver;
            MyMainActivity = this;

            // Keeps the display awake for as long as this activity's window is visible.
            Window.SetFlags(WindowManagerFlags.KeepScreenOn, WindowManagerFlags.KeepScreenOn);
            base.OnCreate(savedInstanceState);
            Library.Initialize();
            UserDialogs.Init(this);

            var listener = new InitializationListener();
            MobileAds.Initialize(this, listener);
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            Xamarin.Forms.Forms.Init(this, savedInstanceState);
            InitialConditions.SetDefaultIcon(Resource.Mipmap.ic_launcher);
            InitialiseAppdata();
            // Hands over the launching intent so a notification tapped on a cold start is handled;
            // OnNewIntent covers launches into the running instance.
            CrossLocalNotificationLibrary.Current.CompletedAppLoad(Intent);
        }

        // Has no awaits, so it runs synchronously inside OnCreate. SetTheme replaces the splash
        // theme once the App has been loaded.
        private async void InitialiseAppdata()
        {
            LoadApplication(new App());
            SetTheme(Resource.Style.MyTheme);

            NativeAdLoaderDroid.LoadAd();
        }

        protected override void OnResume()
        {
            base.OnResume();
            Xamarin.Essentials.Platform.OnResume(this);
        }

        // Because of SingleTop, relaunching the activity while it is on top arrives here instead
        // of creating a new instance.
        protected override void OnNewIntent(Android.Content.Intent intent)
        {
            base.OnNewIntent(intent);
            CrossLocalNotificationLibrary.Current.CompletedAppLoad(intent);
            Xamarin.Essentials.Platform.OnNewIntent(intent);
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

    }
}
