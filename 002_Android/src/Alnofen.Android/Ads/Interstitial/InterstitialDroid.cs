/*
 * Keeps one interstitial ad ready and shows it on demand. Load asks MyAdLoadCallback for an ad
 * unless one is already loaded or the app is paused, and the result comes back through static
 * events. ShowAd displays the stored ad and returns a task that completes when the ad is dismissed
 * or fails to show; either outcome clears the loaded flag and requests the next ad. After a failed
 * load, adreloadtimer retries once per resume. The callback classes raise static events, so every
 * instance reacts to every load or show callback.
 */
using System;

using Android.Gms.Ads;
using Android.App;
using Alnofen.Helper;
using Alnofen.Services;
using System.Threading.Tasks;
using Xamarin.Forms;
using Android.Gms.Ads.Interstitial;
using App = Alnofen.App;
using Xamarin.Essentials;

namespace Alnofen.Droid.Ads.Interstitial
{
    public class InterstitialDroid : IAdInterstitial
    {
        /// <summary>
        /// Last ad delivered by a successful load; it is replaced on the next success.
        /// </summary>
        InterstitialAd interstitialAd;
        /// <summary>
        /// Pending ShowAd result; replaced on each ShowAd call and completed by the dismiss or
        /// fail-to-show handlers.
        /// </summary>
        TaskCompletionSource<bool> displayTask;
        /// <summary>
        /// Static, so the loaded state is shared by all instances and also blocks duplicate Load
        /// requests.
        /// </summary>
        static bool Adloaded = false;
        /// <summary>
        /// Limits timer retries to one per resume; App_AppPauseStateChanged resets it.
        /// </summary>
        bool triedTimer = false;

        Alnofen.Helper.Timer adreloadtimer = new Helper.Timer(0, 0, 3, "");

        public InterstitialDroid()
        {
            MyFullScreenContentCallback.fullScreenAdDismissed += MyFullScreenContentCallback_fullScreenAdDismissed;
            MyFullScreenContentCallback.fullScreenAdFailedToShow += MyFullScreenContentCallback_fullScreenAdFailedToShow;
            MyFullScreenContentCallback.fullScreenAdShowed += MyFullScreenContentCallback_fullScreenAdShowed;
            MyAdLoadCallback.OnFailedLoad += MyAdLoadCallback_OnFailedLoad;
            MyAdLoadCallback.OnLoaded += MyAdLoadCallback_OnLoaded;

            adreloadtimer.Elapsed += Adreloadtimer_Elapsed;

            App.AppPauseStateChanged += App_AppPauseStateChanged;

        }

        private void Adreloadtimer_Elapsed(object sender, EventArgs e)
        {
            // The timer is stopped first so each failure leads to a single retry.
            adreloadtimer.Stop();
            Load(Common.InterstitialUnitID);
        }

        private void App_AppPauseStateChanged(object sender, bool e)
        {
            // Only resuming acts: it re-arms the retry and requests an ad. Load itself refuses
            // while paused, so pausing needs no handling.
            if (!e)
            {
                triedTimer = false;
                Load(Common.InterstitialUnitID);
            }
        }

        private void MyAdLoadCallback_OnLoaded(object sender, EventArgs e)
        {
            // MyAdLoadCallback always raises its events with a MyEventArgs, so the cast holds.
            interstitialAd = ((MyEventArgs)e).TheIntertialAd;
            MyAnalytics.TrackEvent("Interstitial Ad loaded");
            Adloaded = true;
        }

        private void MyAdLoadCallback_OnFailedLoad(object sender, EventArgs e)
        {

            Debug.Print($"Ad failed to load, message = {((MyEventArgs)e).TheLoadError.Message}");
            Adloaded = false;
            // Only the first failure since the last resume starts the timer; later failures just
            // leave Adloaded false until the next resume.
            if (!triedTimer)
            {
                adreloadtimer.start();
                triedTimer = true;
            }

        }

        private void MyFullScreenContentCallback_fullScreenAdShowed(object sender, EventArgs e)
        {

        }

        private void MyFullScreenContentCallback_fullScreenAdFailedToShow(object sender, EventArgs e)
        {
            MyAnalytics.TrackEvent("Interstitial Ad Fialed to show fullscreen");
            Adloaded = false;
            Load(Common.InterstitialUnitID);
            // TrySetResult does nothing if the task is already complete, so a repeated callback is
            // harmless.
            if (displayTask != null)
            {
                displayTask.TrySetResult(true);
            }

        }

        private void MyFullScreenContentCallback_fullScreenAdDismissed(object sender, EventArgs e)
        {
            Adloaded = false;
            // Dismissal ends the shown ad's use, so the next one is preloaded for a later ShowAd.
            Load(Common.InterstitialUnitID);
            if (displayTask != null)
            {
                displayTask.TrySetResult(true);
            }
        }

        public bool IsLoaded()
        {
            return Adloaded;
        }

        /// <summary>
        /// Returns an already completed task; the request itself is queued to the main thread and
        /// its outcome arrives only through the MyAdLoadCallback events.
        /// </summary>
        public Task Load(string AdId)
        {
            if (!Adloaded)
            {
                if (!App.AppPaused)
                {

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        AdRequest adRequest = new AdRequest.Builder().Build();
                        MyAdLoadCallback.LaodInterstitial(Android.App.Application.Context, AdId, adRequest, new MyAdLoadCallback());
                    });
                }
            }
            return Task.FromResult(true);
        }

        public Task ShowAd()
        {
            // A fresh task per call; with no ad ready it completes at once, so callers can always
            // await it.
            displayTask = new TaskCompletionSource<bool>();
            if (Adloaded)
            {
                if (interstitialAd != null)
                {
                    // A new content callback is attached right before Show, so dismissal and
                    // failure reach the static events above.
                    interstitialAd.FullScreenContentCallback = new MyFullScreenContentCallback();
                    interstitialAd.Show(MainActivity.MyMainActivity);
                }
                else
                {
                    displayTask.TrySetResult(true);
                }
            }
            else
            {
                displayTask.TrySetResult(true);
            }

            // WhenAll over the single task completes exactly when displayTask does.
            return Task.WhenAll(displayTask.Task);
        }
    }

    /// <summary>
    /// On a load callback it carries either the loaded ad or the load error, never both.
    /// </summary>
    public class MyEventArgs : EventArgs
    {
        public InterstitialAd TheIntertialAd { get; set; }
        public LoadAdError TheLoadError { get; set;}
    }

    public class MyAdLoadCallback : AdLoadCallback
    {
        public static event EventHandler OnLoaded;
        public static event EventHandler OnFailedLoad;

        public override void OnAdFailedToLoad(LoadAdError p0)
        {
            base.OnAdFailedToLoad(p0);

            MyEventArgs e = new MyEventArgs();
            e.TheLoadError = p0;
            OnFailedLoad?.Invoke(this, e);
        }

        /// <summary>
        /// Uses raw JNI: it calls the "zzds" method on the request, builds a "zzakj" object from
        /// the context and ad unit string, then calls its "zza" with that result and the given
        /// callback. The outcome reaches the callback's OnAdLoaded or OnAdFailedToLoad.
        /// </summary>
        public static void LaodInterstitial(Android.Content.Context context, string Adunit , AdRequest adRequest , AdLoadCallback Callback)
        {
            var adRequestClass = Android.Runtime.JNIEnv.GetObjectClass(adRequest.Handle);
            var method_get_agent_string = Android.Runtime.JNIEnv.GetMethodID(adRequestClass, "zzds", "()Lcom/google/android/gms/internal/ads/zzzk;");
            // TransferLocalRef hands the JNI local reference to the managed wrapper, which then
            // owns its release.
            var nework_extras_bundle = global::Java.Lang.Object.GetObject<global::Java.Lang.Object>(Android.Runtime.JNIEnv.CallObjectMethod(adRequest.Handle, method_get_agent_string), Android.Runtime.JniHandleOwnership.TransferLocalRef);

            var zzakj = Android.Runtime.JNIEnv.FindClass("com/google/android/gms/internal/ads/zzakj");

            var constructor = Android.Runtime.JNIEnv.GetMethodID(zzakj, "<init>", "(Landroid/content/Context;Ljava/lang/String;)V");
            var MyZzakj = Android.Runtime.JNIEnv.NewObject(zzakj, constructor,
                new Android.Runtime.JValue(context), new Android.Runtime.JValue(new Java.Lang.String(Adunit))
                );

            var method_zza = Android.Runtime.JNIEnv.GetMethodID(zzakj, "zza", "(Lcom/google/android/gms/internal/ads/zzzk;Lcom/google/android/gms/ads/AdLoadCallback;)V");

            Android.Runtime.JNIEnv.CallVoidMethod(MyZzakj, method_zza,
                new Android.Runtime.JValue(nework_extras_bundle),
                new Android.Runtime.JValue(Callback)
                );

        }

        public override void OnAdLoaded(Java.Lang.Object p0)
        {
            base.OnAdLoaded(p0);

            MyEventArgs e = new MyEventArgs();
            // The loaded object is cast to InterstitialAd because this callback is only used for
            // interstitial requests.
            e.TheIntertialAd = (InterstitialAd)p0;
            OnLoaded?.Invoke(this, e);

        }

    }

    /// <summary>
    /// Each callback raises a static event with null arguments, so subscribers cannot tell which ad
    /// or instance triggered it.
    /// </summary>
    public class MyFullScreenContentCallback : FullScreenContentCallback
    {
        public static event EventHandler fullScreenAdDismissed;
        public static event EventHandler fullScreenAdShowed;
        public static event EventHandler fullScreenAdFailedToShow;

        public override void OnAdDismissedFullScreenContent()
        {
            base.OnAdDismissedFullScreenContent();
            fullScreenAdDismissed?.Invoke(this, null);
        }

        public override void OnAdFailedToShowFullScreenContent(AdError p0)
        {
            base.OnAdFailedToShowFullScreenContent(p0);
            fullScreenAdFailedToShow?.Invoke(this, null);
        }

        public override void OnAdShowedFullScreenContent()
        {
            base.OnAdShowedFullScreenContent();
            fullScreenAdShowed?.Invoke(this, null);
        }
    }

}
