/*
 * Once App reports its data loaded, the page checks App.HymnDataAvailable and keeps asking the
 * user to download hymns while it is false. DownloadHymns calls itself again after a decline or a
 * failed start. Each appearance sets up the banner ad and raises a static event.
 */
using Alnofen.Controls;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Alnofen.Views.PageViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TabManager : ContentPage
    {
        /// <summary>
        /// Static, so handlers hear every TabManager instance; it is raised with the page as sender
        /// and null event args.
        /// </summary>
        public static event EventHandler ParentAppearing;
        public TabManager()
        {
            InitializeComponent();
            this.SetIPhoneSafeArea();
            App.AppDataLoaded += App_AppDataLoaded;
        }

        private async void App_AppDataLoaded(object sender, EventArgs e)
        {
            DownloadHymns();
        }
        private async void DownloadHymns()
        {
            if (!App.HymnDataAvailable)
            {
                // Choosing "Not Now" calls DownloadHymns again, so the alert comes back until the
                // user accepts or data becomes available.
                if (await DisplayAlert("No Hymns Found", "No hymn was found in our records, we need to download the latest hymns to continue. Make sure you are connected to the internet.", "DOWNLOAD", "Not Now"))
                {
                    Helper.UserDiologs.ShowLoading("Downloading...");
                    // When Start returns false, DownloadHymns re-checks availability and prompts
                    // again.
                    if (!await Core.LifeCycle.State.Start())
                    {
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
            UpdateAds();
            ParentAppearing?.Invoke(this, null);
        }

        void UpdateAds()
        {
            // Without an active ad-removal purchase the banner gets the list-view unit ID;
            // otherwise a height of 0 collapses it.
            if (!Core.InAppPurchases.PurchaseManager.AdRemovalLocalPurchaseIsActive())
            {
                BannerAd.AdUnitId = Helper.Common.ListViewUnitID;
            }
            else
            {
                BannerAd.HeightRequest = 0;
            }
        }
    }
}
