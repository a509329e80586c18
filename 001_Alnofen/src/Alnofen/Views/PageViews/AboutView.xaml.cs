/*
 * Shows an about page with the app version, a banner ad unless ad removal was bought, and tap
 * handlers that share the app link, open social profiles, open the terms and privacy pages in a
 * browser, or close the page. Ad state is re-checked on every appearance, not just at
 * construction. All sharing, social and browser actions are handed to DeviceUtility.
 */
using Alnofen.Controls;
using Alnofen.Core.InAppPurchases;
using Alnofen.Helper;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Alnofen.Views.PageViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutView : ContentPage
    {

        public AboutView()
        {
            InitializeComponent();
            this.SetIPhoneSafeArea();
            AppversionLabel.Text = DeviceUtility.AppVersion;
        }

        void UpdateAds()
        {
            if (PurchaseManager.AdRemovalLocalPurchaseIsActive())
            {
                // A zero height collapses the banner so it takes no space; in this branch no unit
                // id is assigned.
                BannerAd.HeightRequest = 0;
            }
            else
            {
                BannerAd.AdUnitId = Common.AboutUnitID;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Running this here rather than in the constructor lets a purchase made elsewhere
            // apply when the page reappears.
            UpdateAds();
        }

        private async void GotoShare_Tapped(object sender, System.EventArgs e)
        {
           await DeviceUtility.ShareTheText("https://onelink.to/example-app", "Share App link");
        }

        private void GotoFacebook_Tapped(object sender, System.EventArgs e)
        {

            DeviceUtility.OpenFB("FACEBOOK_PAGE_ID", "https://www.facebook.com/example.page/");
        }

        private void GotoTwitter_Tapped(object sender, System.EventArgs e)
        {

            DeviceUtility.OpenTwitter("TWITTER_USER_ID", "https://twitter.com/examplehandle");
        }

        private void GotoInstagram_Tapped(object sender, System.EventArgs e)
        {

            DeviceUtility.OpenInsta("examplehandle", "https://www.instagram.com/examplehandle/");
        }

        private void BackBtnn_Clicked(object sender, System.EventArgs e)
        {
            // Pops from the modal stack, so this page must have been pushed modally.
            Shell.Current.Navigation.PopModalAsync();
        }

        private async void Termsofuse_Clicked(object sender, System.EventArgs e)
        {
            var uri = new Uri("https://www.app-site.example/terms-of-use/");
            await DeviceUtility.OpenBrowser(uri);
        }

        private async void privacypolicy_Clicked(object sender, System.EventArgs e)
        {
            var uri = new Uri("https://www.app-site.example/privacy/");
            await DeviceUtility.OpenBrowser(uri);
        }
    }
}
