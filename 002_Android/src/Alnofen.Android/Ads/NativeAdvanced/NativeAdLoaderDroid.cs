/*
 * Loads and caches one native ad for the whole app. LoadAd builds an AdLoader on the main thread
 * with a MyNativeAdloadedListener, unless ad removal is purchased or an ad is already cached. On
 * success the ad is stored, IsLoaded becomes true and ReloadTimerAdDelivered is raised so
 * consumers can call GetAd. The first impression starts ReloadTimer, whose elapse clears the flag
 * and loads a replacement.
 */
using Android.Gms.Ads;
using Android.App;
using Alnofen.Helper;
using Android.Gms.Ads.NativeAd;
using Alnofen.Core.Services.Ad;
using System;
using Alnofen.Services;
using Alnofen.Core.InAppPurchases;

namespace Alnofen.Droid.Ads.NativeAdvanced
{
    public static class NativeAdLoaderDroid
    {

        static NativeAd MyNativeAd;
        static bool _isLoaded = false;
        static Helper.Timer ReloadTimer;

        public static event EventHandler ReloadTimerAdDelivered;

        public static bool IsLoaded => _isLoaded;

        static NativeAdLoaderDroid()
        {
            ReloadTimer = new Helper.Timer(0, 31, 0, "relaodTimer");
            ReloadTimer.Elapsed += ReloadTimer_Elapsed;
        }

        private static void ReloadTimer_Elapsed(object sender, EventArgs e)
        {
            // Stopping first makes each impression produce one reload.
            ReloadTimer.Stop();
            // The flag is cleared first; otherwise LoadAd would return early on the cached ad.
            _isLoaded = false;
            LoadAd();
        }

        public static void ReleaseResources()
        {

        }

        public static void LoadAd()
        {
            if (PurchaseManager.AdRemovalLocalPurchaseIsActive())
                return;

            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                // Checked inside the main-thread callback, so queued calls that run after a
                // success do nothing.
                if (_isLoaded) return;

                // Stops any running countdown so it cannot trigger a second load while this
                // request is in flight.
                ReloadTimer.Stop();

                var builder = new AdLoader.Builder(Android.App.Application.Context, Common.NativeAdUnitId);
                MyNativeAdloadedListener listener = new MyNativeAdloadedListener();

                listener.OnMyNativeLoaded += (s, ad) =>
                {
                    try
                    {
                        Debug.Print("native ad has been loaded");
                        MyNativeAd = ad;
                        _isLoaded = true;
                        ReloadTimerAdDelivered?.Invoke(null, null);
                    }
                    catch
                    {

                    }
                };

                listener.OnLoadError += (s, error) =>
                {
                    _isLoaded = false;
                    Debug.Print($"native failed to load, message = {error.Message}");
                };

                // The refresh countdown starts only once the ad has actually been seen.
                listener.OnImpression += (s,e) =>
                {
                    ReloadTimer.start();
                };

                listener.AdClosed += TheListener_AdClosed;

                builder.ForNativeAd(listener);

                builder.WithAdListener(listener);

                builder.Build().LoadAd(new AdRequest.Builder().Build());
            });
        }

        private static void TheListener_AdClosed(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Returns null until the first load succeeds; afterwards it returns the latest ad.
        /// </summary>
        public static NativeAd GetAd()
        {
            return MyNativeAd;
        }
    }
}
