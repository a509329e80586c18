/*
 * Sets up the data, library, statistics, daily hymn and notification services, then shows the
 * shell and sends home-screen quick actions and notification taps to shell pages. Either input can
 * arrive before data is ready, so each is held back: a quick action is stored until DataProxy
 * raises InformationLoaded, and a notification tap waits for the daily hymns update to complete.
 * OnStart registers the quick actions, starts the data proxy and app state, hides the loading
 * dialog and raises AppDataLoaded. OnSleep and OnResume flip AppPaused and pass the change on to
 * listeners and State.
 */
using Alnofen.Controls;
using Alnofen.Core.InAppPurchases;
using Alnofen.Core.LocalData;
using Alnofen.Core.LifeCycle;
using Alnofen.Core.Notification;
using Alnofen.Helper;
using Alnofen.Services;
using Alnofen.Themes;
using DIPS.Xamarin.UI;
using Plugin.LocalNotificationLibrary;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Device = Xamarin.Forms.Device;

namespace Alnofen
{
    public partial class App : Application
    {
        /// <summary>
        /// Raised near the end of OnStart, after DataProxy.Start returns; the sender is the App and
        /// the event args are null.
        /// </summary>
        public static event EventHandler AppDataLoaded;
        /// <summary>
        /// Set when a quick action comes in before DataProxy info has loaded; SavedAction holds
        /// that action, and a later action overwrites an earlier one, so only the latest is
        /// replayed.
        /// </summary>
        bool onAppAction;
        AppAction SavedAction;
        /// <summary>
        /// Set when a notification is tapped before daily hymns initialisation has completed, so
        /// the completion handler knows it must navigate.
        /// </summary>
        bool comingfromNotification;

        public App()
        {
            InitializeComponent();
            // The loading dialog stays up until OnStart hides it once DataProxy.Start has
            // finished.
            UserDiologs.ShowLoading("starting...");
            HymnDataAvailable = false;
            AppPaused = false;
            DataProxy.Initialise();
            Library.Initialize();
            Core.UserAnalytics.AllStatistics.Initialise();
            ManageDailyHymns.Initialise();

            CrossLocalNotificationLibrary.Current.NotificationTapped += Current_NotificationTapped;
            DataProxy.InformationLoaded += DataProxy_InformationLoaded;

            NotificationManager.Initialise();
            AppActions.OnAppAction += AppActions_OnAppAction;
            // Incremented each time an App instance is constructed.
            AppSettings.AppUsageCount++;

            MainPage = new AppShell();
            ThemeManager.Initialise();
        }

        private void AppActions_OnAppAction(object sender, AppActionEventArgs e)
        {
            //in case app is restarted, remove the previous handler
            if (Current != this)
            {
                // The handler belongs to an older App instance, so it unsubscribes itself and lets
                // only the current instance navigate.
                if (Current is App app)
                {
                    AppActions.OnAppAction -= AppActions_OnAppAction;
                    return;
                }
            }

            if (DataProxy.IsInfoLoaded)
            {
                LoadAppAction(e.AppAction);
            }
            else
            {
                onAppAction = true;
                SavedAction = e.AppAction;
            }
        }

        void LoadAppAction(AppAction action)
        {
            // Navigation runs on the main thread; onAppAction is cleared there so a later
            // InformationLoaded does not replay the action. An id other than the three below only
            // clears the flag.
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                onAppAction = false;
                if (action.Id == "Inspiration")
                {
                    await AppShell.Goto(ShellRoutes.Inspirationlink);
                }
                else if (action.Id == "Search")
                {
                    await AppShell.Goto(ShellRoutes.SearchViewlink);
                }
                else if (action.Id == "Favourites")
                {
                    await AppShell.Goto(ShellRoutes.Favouriteslink);
                }
            });
        }

        private void DataProxy_InformationLoaded(object sender, EventArgs e)
        {
            // Replays the stored action only when one was held back in AppActions_OnAppAction.
            if (onAppAction)
            {
                LoadAppAction(SavedAction);
            }
        }

        private async void Current_NotificationTapped(object sender, string e)
        {
            if (!ManageDailyHymns.DilyHymnsInitialisationComplete)
            {
                // The flag, not the subscription itself, decides whether the completion handler
                // navigates.
                comingfromNotification = true;
                // wait unitl manage daily hymns has completeled updating information
                ManageDailyHymns.UpdatingDailyHymnsCompleted += ManageDailyHymns_UpdatingDailyHymnsCompleted;
            }
            else
            {
                await AppShell.Goto(ShellRoutes.Inspirationlink);
            }
        }

        private void ManageDailyHymns_UpdatingDailyHymnsCompleted(object sender, EventArgs e)
        {
            if (comingfromNotification)
            {
                // Cleared before navigating, so a later completion event does not open Inspiration
                // a second time.
                comingfromNotification = false;
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await AppShell.Goto(ShellRoutes.Inspirationlink);
                });
            }
        }

        public static bool HymnDataAvailable { get; set; }
        public static bool AppPaused { get; private set; }

        public static event EventHandler<bool> AppPauseStateChanged;

        protected override async void OnStart()
        {
            // Handle when your app starts
            try
            {
                // The ids must match those checked in LoadAppAction. Platforms without quick
                // actions throw FeatureNotSupportedException, which is caught so startup goes on.
                await AppActions.SetAsync(
                        new AppAction("Inspiration", "Inspiration", icon: "twotone_wb_sunny_black_18"),
                        new AppAction("Search", "Search", icon: "twotone_search_black_18"),
                        new AppAction("Favourites", "Favourites", icon: "baseline_star_black_18"));
            }
            catch (FeatureNotSupportedException)
            {
                Debug.Print("App Actions not supported");
            }
            // State.Start runs only when the data proxy reports that hymn data is available.
            App.HymnDataAvailable = await DataProxy.Start();
            // make sure loaded before updating
            if (HymnDataAvailable)
                State.Start();
            UserDiologs.HideLoading();
            AppDataLoaded?.Invoke(this, null);

            //update in app purchases
            PurchaseProduct.CheckAllPendingTransations();
            // The interstitial ad is loaded only when neither ad-removal purchase is active; the
            // returned task is not awaited.
            if (!PurchaseManager.InterstitialAdRemovalPurchaseIsActive() && !PurchaseManager.AdRemovalLocalPurchaseIsActive())
            {
                DependencyService.Get<IAdInterstitial>().Load(Common.InterstitialUnitID).ConfigureAwait(false);
            }
            //delete any unused files in temp
            try
            {
                // Failures while clearing temp files are ignored so they cannot stop startup.
                DependencyService.Get<IStorage>().DeleteAllFilesInTemp();
            }
            catch
            {
                // couldn't delte, does not matter how
            }
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
            AppPaused = true;
            // AppPaused is set before the event fires, so handlers see the same value in the
            // property and in the argument.
            AppPauseStateChanged?.Invoke(this, AppPaused);
            State.Sleep();
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
            AppPaused = false;
            AppPauseStateChanged?.Invoke(this, AppPaused);
            State.Resume();
        }
    }
}
