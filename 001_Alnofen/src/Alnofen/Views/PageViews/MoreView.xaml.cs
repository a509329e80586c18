/*
 * Shows a Xamarin.Forms page with a native ad, hides that ad when a local ad-removal purchase is
 * active, and sends taps to shell pages, the store's ad-removal purchase or the store rating
 * screen. The ad is told when the page appears and disappears.
 */
using Alnofen.Core.InAppPurchases;
using Alnofen.Core.InAppPurchases.Products;
using Alnofen.Helper;
using Alnofen.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Xamarin.Forms.DependencyService;

namespace Alnofen.Views.PageViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MoreView : ContentPage
    {
        public MoreView()
        {
            InitializeComponent();
            this.SetIPhoneSafeArea();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            Controls.MyNativeAd.OnAppearing();

            // This check runs on each appearance, so a purchase made elsewhere hides the ad the
            // next time the page shows; nothing here makes it visible again.
            if (PurchaseManager.AdRemovalLocalPurchaseIsActive())
            {
                NativeadView.IsVisible = false;
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Pairs with the OnAppearing call so the ad's handling follows the page on and off
            // screen.
            Controls.MyNativeAd.OnDisappearing();
        }

        async void GotoAboutPage_Tapped(object sender, EventArgs e) =>
         await AppShell.Goto(ShellRoutes.AboutViewlink);

        async void GotoSettings_Tapped(object sender, EventArgs e) =>
            await AppShell.Goto(ShellRoutes.SettingsViewlink);

        async void GotoFeedback_Tapped(object sender, EventArgs e) =>
                await AppShell.Goto(ShellRoutes.FeedbackViewlink);

        async void GotoRemoveAds_Tapped(object sender, EventArgs e)
        {
            // The loading indicator stays up while the store purchase is awaited and is hidden
            // once it returns.
            UserDiologs.ShowLoading("Connecting to the store...");
            await Purchase.AdRemoval(this);
            UserDiologs.HideLoading();
        }

        async void GotoHallofthanks_Tapped(object sender, EventArgs e)
                    => await AppShell.Goto(ShellRoutes.HallofThanksViewlink);


        async void GotoTipDevelopers_Tapped(object sender, EventArgs e)
                    => await AppShell.Goto(ShellRoutes.TipDevelopersViewlink);


        void StarRating_Clicked(object sender, EventArgs e)
        {
            // Resolves the platform IDeviceInfo implementation through DependencyService on each
            // tap.
            Get<IDeviceInfo>().RateInStore();
        }
    }
}
