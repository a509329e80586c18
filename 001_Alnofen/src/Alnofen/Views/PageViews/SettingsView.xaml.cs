/*
 * Settings page that shows ad-removal purchases with their store prices and switches for dark mode
 * and the daily verse notification. On each appearance it rebuilds the ad panels and banner from
 * purchase state and sets the switches from AppSettings and ThemeManager. Each purchase or restore
 * button shows a loading dialog, awaits the store call, then reruns UpdateAdsPanels. Theme changes
 * are announced through the static ThemeModeChanged event.
 */
using Alnofen.Core.InAppPurchases;
using Alnofen.Core.LocalData;
using Alnofen.Core.Notification;
using Alnofen.Helper;
using Alnofen.Themes;

using System;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Alnofen.Views.PageViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsView : ContentPage
    {

        /// <summary>
        /// Raised with true when dark mode is chosen and false for light; being static, code can
        /// subscribe without holding this page.
        /// </summary>
        public static event EventHandler<bool> ThemeModeChanged;

        public SettingsView()
        {
            InitializeComponent();
            this.SetIPhoneSafeArea();
            // UpdatePrices is async void, so the constructor returns before the prices arrive and
            // the labels fill in later.
            UpdatePrices();
        }

        private async void UpdatePrices()
        {
            // The two prices are fetched one after the other, so the second label waits for the
            // first lookup to finish.
            RemoveAllAdsLabel.Text = $"All Ads for {await PurchaseManager.GetProductPrice("adremoval")}";
            RemoveFullScreenAdsLabel.Text = $"Full Screen Ads only for {await PurchaseManager.GetProductPrice("interstitialadremoval")}";
        }

        private void UpdateAds()
        {
            // Without the all-ads purchase the unit id is assigned so the banner loads; the return
            // skips the collapse below.
            if (!PurchaseManager.AdRemovalLocalPurchaseIsActive())
            {
                BannerAd.AdUnitId = Common.SettingUnitID;
                return;
            }

            BannerAd.HeightRequest = 0;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            UpdateAdsPanels();
            UpdateAds();

            // Setting IsToggled can raise the Toggled handlers; they compare against stored state,
            // so matching values cause no repeated work.
            NotificationSwitch.IsToggled = AppSettings.VerseOfTheDayEnabled;

            if (ThemeManager.IsDarkMode())
            {
                DarkmodeSwitch.IsToggled = true;
            }
            else
            {
                DarkmodeSwitch.IsToggled = false;
            }
        }

        private void BackBtnn_Clicked(object sender, EventArgs e)
        {
            Shell.Current.Navigation.PopModalAsync();
        }

        private void DarkmodeSwitch_Toggled(object sender, ToggledEventArgs e)
        {
            // The theme is applied on the main thread, and the event is raised only afterwards, so
            // subscribers see the new theme.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (e.Value)
                {
                    ThemeManager.MakeDarkMode();
                    MyAnalytics.TrackEvent("DarkMode Selected");
                }
                else
                {
                    ThemeManager.MakeLightTheme();
                    MyAnalytics.TrackEvent("LightMode Selected");
                }

                ThemeModeChanged?.Invoke(this, e.Value);

            });

        }

        private async void NotificationSwitch_Toggled(object sender, ToggledEventArgs e)
        {
            if (e.Value)
            {
                // Skips the work when the setting already matches, as happens when OnAppearing
                // sets the switch to the stored value.
                if (!AppSettings.VerseOfTheDayEnabled)
                {
                    MyAnalytics.TrackEvent("Manually Turning Notifications On");

                    AppSettings.VerseOfTheDayEnabled = true;
                    // Scheduling runs on a worker thread; nothing follows the await, so
                    // ConfigureAwait(false) changes no later code.
                    await Task.Factory.StartNew(() =>
                    {
                        NotificationManager.ManageNotifications();
                    }).ConfigureAwait(false);
                }

            }
            else
            {
                if (AppSettings.VerseOfTheDayEnabled)
                {
                    MyAnalytics.TrackEvent("Manually Turning Notifications Off");

                    AppSettings.VerseOfTheDayEnabled = false;
                    await Task.Factory.StartNew(() =>
                    {
                        NotificationManager.CancelAll();
                    }).ConfigureAwait(false);
                }

            }
        }

        private async void RestoreFullAdsbutton_Clicked(object sender, EventArgs e)
        {
            UserDiologs.ShowLoading("Connecting to store...");

            // The returned value is not used; UpdateAdsPanels reads purchase state again
            // afterwards.
            await PurchaseManager.IsProductPurchased("interstitialadremoval");

            UpdateAdsPanels();
            UserDiologs.HideLoading();
        }

        private async void RemoveFullAdsButton_Clicked(object sender, EventArgs e)
        {
            UserDiologs.ShowLoading("Connecting to store...");

            // The loading dialog stays up until the purchase call finishes and the panels are
            // refreshed.
            await PurchaseManager.MakeAPurchase("interstitialadremoval", this);

            UpdateAdsPanels();
            UserDiologs.HideLoading();
            MyAnalytics.TrackEvent("Removing Full Screen Ads");

        }

        /// <summary>
        /// Example: only the full-screen purchase gives FullAdsPanel hidden and AllAdsPanel shown;
        /// neither purchase shows both.
        /// </summary>
        private void UpdateAdsPanels()
        {

            if (PurchaseManager.InterstitialAdRemovalPurchaseIsActive())
            {
                FullAdsPanel.IsVisible = false;
            }
            else
            {
                FullAdsPanel.IsVisible = true;
            }


            // Checked after the full-screen test so the all-ads purchase overrides it, hiding
            // every panel and the banner; RemoveAdsPanel is never shown again here.
            if (PurchaseManager.AdRemovalLocalPurchaseIsActive())
            {
                AllAdsPanel.IsVisible = false;
                FullAdsPanel.IsVisible = false;
                RemoveAdsPanel.IsVisible = false;
                BannerAd.HeightRequest = 0;
            }
            else
            {
                AllAdsPanel.IsVisible = true;
            }
        }

        private async void RemoveAllAdsButton_Clicked(object sender, EventArgs e)
        {
            UserDiologs.ShowLoading("Connecting to store...");

            await PurchaseManager.MakeAPurchase("adremoval", this);

            UpdateAdsPanels();
            UserDiologs.HideLoading();
            // The event is logged whatever the purchase outcome.
            MyAnalytics.TrackEvent("Removing All Ads");

        }

        private async void RestoreAllAdsbutton_Clicked(object sender, EventArgs e)
        {
            UserDiologs.ShowLoading("Connecting to store...");

            await PurchaseManager.IsProductPurchased("adremoval");

            UpdateAdsPanels();
            UserDiologs.HideLoading();
        }
    }
}
