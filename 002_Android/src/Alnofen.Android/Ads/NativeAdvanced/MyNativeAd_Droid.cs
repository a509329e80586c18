/*
 * Renders MyNativeAd on Android by wrapping the ad that NativeAdLoaderDroid.GetAd returns in a new
 * NativeAdView. A new element rebuilds the view, and so does every raise of ParentAppearing. When
 * there is no element or no ad, the current native control is left unchanged.
 */
using System;
using Alnofen.Controls;
using Android.Gms.Ads.NativeAd;
using Xamarin.Forms.Platform.Android;

namespace Alnofen.Droid.Ads.NativeAdvanced
{
    public class MyNativeAd_Droid : ViewRenderer<MyNativeAd, NativeAdView>
    {
        public MyNativeAd_Droid(Android.Content.Context context) : base(context)
        {
            MyNativeAd.ParentAppearing += MyNativeAd_ParentAppearing;
        }

        private void MyNativeAd_ParentAppearing(object sender, EventArgs e)
        {
            ShowAd();
        }

        protected override void OnElementChanged(ElementChangedEventArgs<MyNativeAd> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null)
            {
                ShowAd();
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The event is static, so a renderer that stayed subscribed would stay reachable and
            // keep handling appearances after disposal.
            if (disposing)
                MyNativeAd.ParentAppearing -= MyNativeAd_ParentAppearing;
            base.Dispose(disposing);
        }

        private void ShowAd()
        {
            var ad = NativeAdLoaderDroid.GetAd();
            if (Element == null || ad == null)
                return;

            var adView = new NativeAdView(Context);
            adView.SetNativeAd(ad);
            SetNativeControl(adView);
        }
    }
}
