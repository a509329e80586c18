/*
 * Turns the ads SDK's native-ad callbacks into .NET events: a loaded ad, a load error, an
 * impression and a close each raise their own event, with the ad or the error as the argument. The
 * overrides call the base AdListener first, and an event with no subscribers is skipped.
 */
using System;
using Android.Gms.Ads;
using Android.Gms.Ads.NativeAd;

namespace Alnofen.Core.Services.Ad
{
    public class MyNativeAdloadedListener : AdListener, NativeAd.IOnNativeAdLoadedListener
    {
        public event EventHandler<NativeAd> OnMyNativeLoaded;
        public event EventHandler<LoadAdError> OnLoadError;
        public event EventHandler OnImpression;
        public event EventHandler AdClosed;

        public void OnNativeAdLoaded(NativeAd ad)
        {
            OnMyNativeLoaded?.Invoke(this, ad);
        }

        public override void OnAdFailedToLoad(LoadAdError p0)
        {
            base.OnAdFailedToLoad(p0);
            OnLoadError?.Invoke(this, p0);
        }

        public override void OnAdImpression()
        {
            base.OnAdImpression();
            OnImpression?.Invoke(this, EventArgs.Empty);
        }

        public override void OnAdClosed()
        {
            base.OnAdClosed();
            AdClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
