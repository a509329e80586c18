// Stand-in for Google Mobile Ads (Xamarin.GooglePlayServices.Ads): a plain stand-in. Every request loads a blank ad;
// a banner that loads puts "banner ad loaded" on the screen, and a full-screen ad that is shown puts "full-screen ad
// shown" there and closes; a native ad put in a NativeAdView puts "native ad shown" there and counts its impression
// (once per ad) with the loader's listener. The obfuscated internals that the app reaches through JNI (AdRequest.zzds,
// zzakj.zza) are here under their [Register] names, and load an interstitial as InterstitialAd.load does.
using System;
using Android.Content;
using Android.Runtime;
using Stubs.Phone;

namespace Android.Gms.Ads
{
    public static class MobileAds
    {
        public static void Initialize(Context context, Initialization.IOnInitializationCompleteListener listener)
        {
            Phone.Post(() => listener?.OnInitializationComplete(new Initialization.InitializationStatus()));
        }
    }

    [Register("com/google/android/gms/ads/AdRequest")]
    public class AdRequest : Java.Lang.Object
    {
        AdRequest()
        {
        }

        [Register("zzds", "()Lcom/google/android/gms/internal/ads/zzzk;", "")]
        internal Internal.Ads.zzzk zzds() => new Internal.Ads.zzzk(this);

        public class Builder : Java.Lang.Object
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdSize : Java.Lang.Object
    {
        AdSize(int width, int height)
        {
            Width = width;
            Height = height;
        }

        /// <summary>Width and height in dp.</summary>
        public int Width { get; }
        public int Height { get; }

        public static AdSize GetPortraitAnchoredAdaptiveBannerAdSize(Context context, int width) => Anchored(width);

        public static AdSize GetLandscapeAnchoredAdaptiveBannerAdSize(Context context, int width) => Anchored(width);

        public static AdSize GetCurrentOrientationAnchoredAdaptiveBannerAdSize(Context context, int width) => Anchored(width);

        /// <summary>An anchored adaptive banner is about 15% as high as wide, at least 50 dp and at most 90 dp.</summary>
        static AdSize Anchored(int width) => new AdSize(width, Math.Max(50, Math.Min(90, (int)Math.Round(width * 0.15))));
    }

    public class AdError : Java.Lang.Object
    {
        public AdError(int code, string message)
        {
            Code = code;
            Message = message;
        }

        public int Code { get; }
        public string Message { get; }
    }

    public class LoadAdError : AdError
    {
        public LoadAdError(int code, string message) : base(code, message)
        {
        }
    }

    public abstract class AdListener : Java.Lang.Object
    {
        public virtual void OnAdLoaded()
        {
        }

        public virtual void OnAdFailedToLoad(LoadAdError p0)
        {
        }

        public virtual void OnAdImpression()
        {
        }

        public virtual void OnAdClosed()
        {
        }
    }

    public abstract class AdLoadCallback : Java.Lang.Object
    {
        public virtual void OnAdLoaded(Java.Lang.Object p0)
        {
        }

        public virtual void OnAdFailedToLoad(LoadAdError p0)
        {
        }
    }

    public abstract class FullScreenContentCallback : Java.Lang.Object
    {
        public virtual void OnAdShowedFullScreenContent()
        {
        }

        public virtual void OnAdDismissedFullScreenContent()
        {
        }

        public virtual void OnAdFailedToShowFullScreenContent(AdError p0)
        {
        }
    }

    public class BaseAdView : Android.Views.ViewGroup
    {
        bool loaded;

        public BaseAdView(Context context) : base(context)
        {
        }

        public string AdUnitId { get; set; }
        public AdSize AdSize { get; set; }
        public AdListener AdListener { get; set; }

        /// <summary>Loads a blank banner; the first load of this view shows on the screen.</summary>
        public void LoadAd(AdRequest request)
        {
            // A load never fails here, so OnAdFailedToLoad is never called. The SDK can report a
            // failed load.
            Phone.Post(() =>
            {
                if (!loaded) Phone.Log("banner ad loaded");
                loaded = true;
                AdListener?.OnAdLoaded();
            });
        }

        /// <summary>A blank ad has nothing to pause.</summary>
        public void Pause()
        {
        }

        public void Resume()
        {
        }

        /// <summary>
        /// This stub releases nothing, unlike the SDK, which frees the ad view's resources.
        /// </summary>
        public void Destroy()
        {
        }
    }

    public class AdView : BaseAdView
    {
        public AdView(Context context) : base(context)
        {
        }
    }

    public class AdLoader : Java.Lang.Object
    {
        readonly Builder builder;

        AdLoader(Builder builder)
        {
            this.builder = builder;
        }

        /// <summary>Loads a blank native ad and hands it to the listener.</summary>
        public void LoadAd(AdRequest request)
        {
            Phone.Post(() =>
            {
                var ad = new Android.Gms.Ads.NativeAd.NativeAd(builder.Listener);
                builder.NativeListener?.OnNativeAdLoaded(ad);
                builder.Listener?.OnAdLoaded();
            });
        }

        public class Builder : Java.Lang.Object
        {
            public Builder(Context context, string adUnitId)
            {
                AdUnitId = adUnitId;
            }

            internal string AdUnitId { get; }
            internal Android.Gms.Ads.NativeAd.NativeAd.IOnNativeAdLoadedListener NativeListener { get; private set; }
            internal AdListener Listener { get; private set; }

            public Builder ForNativeAd(Android.Gms.Ads.NativeAd.NativeAd.IOnNativeAdLoadedListener listener)
            {
                NativeListener = listener;
                return this;
            }

            public Builder WithAdListener(AdListener listener)
            {
                Listener = listener;
                return this;
            }

            public AdLoader Build() => new AdLoader(this);
        }
    }
}

namespace Android.Gms.Ads.Initialization
{
    public interface IInitializationStatus
    {
    }

    public interface IOnInitializationCompleteListener
    {
        void OnInitializationComplete(IInitializationStatus p0);
    }

    class InitializationStatus : Java.Lang.Object, IInitializationStatus
    {
    }
}

namespace Android.Gms.Ads.NativeAd
{
    /// <summary>A blank native ad.</summary>
    public class NativeAd : Java.Lang.Object
    {
        readonly AdListener listener;
        bool impressed;

        internal NativeAd(AdListener listener)
        {
            this.listener = listener;
        }

        /// <summary>The first time the ad is seen, the loader's listener hears of its impression.</summary>
        internal void Shown()
        {
            Phone.Log("native ad shown");
            if (impressed) return;
            impressed = true;
            listener?.OnAdImpression();
        }

        public interface IOnNativeAdLoadedListener
        {
            void OnNativeAdLoaded(NativeAd p0);
        }
    }

    /// <summary>The view that shows a native ad.</summary>
    public class NativeAdView : Android.Views.ViewGroup
    {
        public NativeAdView(Android.Content.Context context) : base(context)
        {
        }

        public void SetNativeAd(NativeAd ad)
        {
            ad.Shown();
        }
    }
}

namespace Android.Gms.Ads.Interstitial
{
    /// <summary>A blank interstitial: showing it puts a line on the screen, and it closes.</summary>
    public class InterstitialAd : Java.Lang.Object
    {
        internal InterstitialAd(string adUnitId)
        {
            AdUnitId = adUnitId;
        }

        public string AdUnitId { get; }
        public FullScreenContentCallback FullScreenContentCallback { get; set; }

        public void Show(Android.App.Activity activity)
        {
            Phone.Log("full-screen ad shown");
            FullScreenContentCallback?.OnAdShowedFullScreenContent();
            FullScreenContentCallback?.OnAdDismissedFullScreenContent();
        }
    }
}

namespace Android.Gms.Internal.Ads
{
#pragma warning disable CS8981 // the SDK's own obfuscated names
    /// <summary>The SDK's internal form of an ad request.</summary>
    [Register("com/google/android/gms/internal/ads/zzzk")]
    class zzzk : Java.Lang.Object
    {
        internal zzzk(Android.Gms.Ads.AdRequest request)
        {
            Request = request;
        }

        internal Android.Gms.Ads.AdRequest Request { get; }
    }

    /// <summary>The SDK's internal interstitial loader (what InterstitialAd.load uses).</summary>
    [Register("com/google/android/gms/internal/ads/zzakj")]
    class zzakj : Java.Lang.Object
    {
        readonly string adUnitId;

        [Register(".ctor", "(Landroid/content/Context;Ljava/lang/String;)V", "")]
        zzakj(Context context, Java.Lang.String adUnitId)
        {
            this.adUnitId = adUnitId.ToString();
        }

        [Register("zza", "(Lcom/google/android/gms/internal/ads/zzzk;Lcom/google/android/gms/ads/AdLoadCallback;)V", "")]
        void zza(zzzk request, Android.Gms.Ads.AdLoadCallback callback)
        {
            Phone.Post(() => callback.OnAdLoaded(new Android.Gms.Ads.Interstitial.InterstitialAd(adUnitId)));
        }
    }
}
