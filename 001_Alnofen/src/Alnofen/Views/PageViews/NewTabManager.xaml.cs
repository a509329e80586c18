/*
 * Drives the tabbed home screen's startup prompts and ad banners, reacting to two app-wide events
 * rather than doing work at construction. When DataProxy.InformationLoaded fires, it runs a fixed
 * sequence of awaited dialogs: a platform-specific ads or consent step, then a store version
 * check, then a rating request. When App.AppDataLoaded fires, it checks that hymn data exists and
 * keeps prompting to download until it does. Each time the page appears, the two banners are
 * either given an ad unit or collapsed, depending on whether the ad-removal purchase is active.
 */
using System;
using System.Threading.Tasks;
using Alnofen.Controls;
using Alnofen.Core.InAppPurchases;
using Alnofen.Core.LifeCycle;
using Alnofen.Core.LocalData;
using Alnofen.Helper;
using Alnofen.Models;
using Alnofen.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Alnofen.Helper.Debug;
using static Alnofen.Helper.ShellRoutes;
using static Alnofen.Helper.UserDiologs;

namespace Alnofen.Views.PageViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewTabManager : MyTabView
    {
        public NewTabManager()
        {
            InitializeComponent();
            
            NavigationPage.SetHasNavigationBar(this, false);

            NumericalPage.SetIPhoneSafeArea();
            AlphabeticalPage.SetIPhoneSafeArea();
            
            // These subscriptions are never removed, so the handlers run every time either event
            // fires while this page exists.
            App.AppDataLoaded += App_AppDataLoaded;
            DataProxy.InformationLoaded += DataProxy_InformationLoaded;
        }

        /// <summary>
        /// An async void event handler, so exceptions here are not observed by the raiser. Each
        /// step is awaited, so the dialogs appear one after another and never overlap.
        /// </summary>
        private async void DataProxy_InformationLoaded(object sender, EventArgs e)
        {
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                // On iOS a denied consent sends the user to settings, and the Android ads notice
                // below is skipped.
                if (await DependencyService.Get<IDeviceInfo>().RequestConsentDenied())
                {
                    await AppShell.Goto(SettingsViewlink);
                }
            }
            else
            {
                if (Device.RuntimePlatform == "Android")
                {
                    // The ads notice appears only on the first, fourth and eighth use of the app,
                    // never afterwards.
                    if (AppSettings.AppUsageCount == 1 || AppSettings.AppUsageCount == 4 || AppSettings.AppUsageCount == 8)
                    {
                        var answer = await DisplayAlert("Use of Ads", "We use Ads on this App to generate funds, which allow us to support and improve this App. We try our best to bring you Ads that are relevant to you. \n\nIf you do not want to see Ads, please head over to the settings page to purchase the Ad-free version, and also tip us to show support.", 
                            "Remove Ads Now", "Keep Ads");
                        if(answer)
                            await AppShell.Goto(SettingsViewlink);
                    }
                }
            }
            
            await UpdateApp();
            
            // This runs after the update check on every even usage count (2, 4, 6 and so on) until
            // the app is marked as rated. On Android at count 4 the user can therefore see the ads
            // notice, an update prompt and a rating request in a row.
            if (AppSettings.AppUsageCount % 2 == 0 && !AppSettings.AppRatedInStore)
                await ShowRatePopup();
        }

        private async Task UpdateApp()
        {
            if (Plugin.LatestVersion.CrossLatestVersion.IsSupported)
            {
                try
                {
                    // Example: a store value of "1.3.0" against an installed "1.2.5" gives
                    // CompareTo > 0, which leads to the prompt. Equal or older store versions show
                    // nothing.
                    Version latestVersion = new Version(await Plugin.LatestVersion.CrossLatestVersion.Current.GetLatestVersionNumber());
                    Version currentVersion = new Version(Plugin.LatestVersion.CrossLatestVersion.Current.InstalledVersionNumber);

                    int versionComparison = latestVersion.CompareTo(currentVersion);
                    if (versionComparison > 0)
                    {
                        var answer = await DisplayAlert("New Version", "There is a new version of this app available. Would you like to update now?", "Yes", "No");
                        if (answer)
                        {
                            if (Device.RuntimePlatform == "iOS")
                                await DeviceUtility.OpenBrowser(new Uri("https://apps.apple.com/us/app/alnofen-tsa-sione-selradex/idAPP_STORE_ID"));
                            else
                                await Plugin.LatestVersion.CrossLatestVersion.Current.OpenAppInStore();
                        }
                    }
                }
                catch
                {
                    // A failed lookup or a string that Version cannot parse ends up here and is
                    // only logged, so the rating step still runs.
                    Print("Couldnt check latest stuff");
                }
            }
        }

        private async Task ShowRatePopup()
        {
            try
            {
                if (Plugin.StoreReview.CrossStoreReview.IsSupported)
                {
                    Print("In App Review is supported");
                    // This returns without setting AppRatedInStore, so on later even counts
                    // another review request is made.
                    await Plugin.StoreReview.CrossStoreReview.Current.RequestReview(false);
                    return;
                }
                
                var positiveAnswer = "Yes, Take me there.";
                var negativeAnswer = "I have already rated.";
                var remindMeLater = "Remind me later.";

                var answer = await ActionSheet($"Would you like to rate the App?", positiveAnswer, "", negativeAnswer, remindMeLater);
                Print("User selected = " + answer);
                
                // The choice is matched against the button texts. "Remind me later" or dismissing
                // the sheet leaves the flag false, so the question returns on a later even count.
                if (answer == positiveAnswer)
                {
                    DeviceUtility.RateAppStore();
                    AppSettings.AppRatedInStore = true;
                    Print("User has rated");
                }
                else if (answer == negativeAnswer)
                {
                    AppSettings.AppRatedInStore = true;
                }
            }
            catch { }
        }

        private void App_AppDataLoaded(object sender, EventArgs e)
        {
            DownloadHymns();
        }

        /// <summary>
        /// This is async void and calls itself again whenever data is still missing, whether the
        /// download failed or the user chose "Not Now". The user is re-prompted until hymns are
        /// available.
        /// </summary>
        private async void DownloadHymns()
        {
            if (!App.HymnDataAvailable)
            {
                var download = await DisplayAlert("No Hymns Found", "No hymn was found in our records, we need to download the latest hymns to continue. Make sure you are connected to the internet.",
                    "DOWNLOAD", "Not Now");

                if (download)
                {
                    ShowLoading("Downloading...");
                    // The success result is stored on App, so the check at the top stops any
                    // further retry once it is true.
                    App.HymnDataAvailable = await DataProxy.Start();

                    if (App.HymnDataAvailable == true)
                    {
                        // The loading indicator stays up until State.Start finishes, so the user
                        // cannot act before state is initialised.
                        await State.Start();
                        HideLoading();
                    }
                    else
                    {
                        HideLoading();
                        DownloadHymns();
                    }
                }
                else
                {
                    DownloadHymns();
                }
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Running on every appearance lets an ad-removal purchase made on another page take
            // effect when the user returns.
            UpdateAds();
        }

        private void UpdateAds()
        {
            var iAmAvailable = PurchaseManager.AdRemovalLocalPurchaseIsActive();
            if (!iAmAvailable)
            {
                BannerAdNum.AdUnitId = Common.ListViewUnitID;
                BannerAdAlph.AdUnitId = Common.ListViewUnitID;
            }
            else
            {
                // With the purchase active, no ad unit is assigned and a zero height collapses the
                // banners out of the layout.
                BannerAdNum.HeightRequest = 0;
                BannerAdAlph.HeightRequest = 0;
            }
        }
    }
}
