/*
 * Hosts an AdMob banner inside the shared AdBanner element on Android. It builds a fresh adaptive
 * AdView each time a banner is needed and sets the element's HeightRequest to that ad's height so
 * the layout reserves the space. A banner is built on three paths: the first Renderer or AdUnitId
 * change after a new element is attached, IsEnabled turning true or the app resuming, and an
 * actual orientation change. Pausing the app or disabling the element pauses the view and
 * collapses the height to zero. The display and app-pause subscriptions made in the constructor
 * are removed in Dispose.
 */
using System;
using System.ComponentModel;
using Android.Gms.Ads;
using CrossApp.Droid.Ads.Banner;
using Alnofen.Controls;
using Alnofen.Core.InAppPurchases;
using Alnofen.Droid.Ads.Banner;
using Alnofen.Helper;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using Application = Android.App.Application;

namespace CrossApp.Droid.Ads.Banner
{
	public class AdBanner_Droid : ViewRenderer<AdBanner, Android.Gms.Ads.AdView>
	{
        /// <summary>
        /// Current native banner; each CreateNativeAdControl call destroys the previous one before
        /// replacing it.
        /// </summary>
        AdView adView;
		/// <summary>
		/// Set when a new element is attached and cleared by the first Renderer/AdUnitId-driven
		/// build, so later AdUnitId changes do not rebuild the banner.
		/// </summary>
		bool IsOnNewElement;
		/// <summary>
		/// Last seen orientation, so display changes that keep the same orientation (for example a
		/// density change) do not rebuild the banner.
		/// </summary>
		DisplayOrientation orientation;

		/// <summary>
		/// Both events are static, so they keep a reference to this renderer until Dispose
		/// unsubscribes.
		/// </summary>
		public AdBanner_Droid(Android.Content.Context context) : base(context)
		{
            orientation = Xamarin.Essentials.DeviceDisplay.MainDisplayInfo.Orientation;
			Xamarin.Essentials.DeviceDisplay.MainDisplayInfoChanged += DeviceDisplay_MainDisplayInfoChanged;
			Alnofen.App.AppPauseStateChanged += App_AppPauseStateChanged;
		}

        private void LoadAd()
        {
            // The view is created and attached inside the main-thread callback, and the checks run
            // there too, so they see the element's state at that moment.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (Element != null && Element.AdUnitId != null && Element.AdUnitId != "" && !PurchaseManager.AdRemovalLocalPurchaseIsActive())
                {
                    adView = CreateNativeAdControl();
                    SetNativeControl(adView);
                    // AdSize is fixed before the request is sent, so the height is known without
                    // waiting for the ad to load.
                    Element.HeightRequest = adView.AdSize.Height;
                }

            });
        }

        /// <summary>
        /// The view is paused rather than destroyed, and a height of zero hides it; the next LoadAd
        /// replaces it. Any exception is swallowed.
        /// </summary>
        private void UnLoadAd()
        {
            if (adView != null)
            {
                try
                {
                    adView.Pause();
                    Element.HeightRequest = 0;
                }
                catch
                {

                }
            }
        }

        private void App_AppPauseStateChanged(object sender, bool AppPaused)
        {
            if (AppPaused)
            {
                UnLoadAd();
            }
            else
            {
                LoadAd();
            }
        }

        private void DeviceDisplay_MainDisplayInfoChanged(object sender, Xamarin.Essentials.DisplayInfoChangedEventArgs e)
        {
            // The stored orientation is updated before the element checks, so it keeps tracking
            // the screen even while no element or unit id is set.
            if (DeviceDisplay.MainDisplayInfo.Orientation == orientation)
                return;

            orientation = DeviceDisplay.MainDisplayInfo.Orientation;

            if (Element == null)
                return;

            if (Element.AdUnitId == null)
                return;

            if (Element.AdUnitId == "")
                return;

            Device.BeginInvokeOnMainThread(() =>
            {
                adView = CreateNativeAdControl();
                SetNativeControl(adView);
                Element.HeightRequest = adView.AdSize.Height;
            });
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
            Debug.Print($"property is " + e.PropertyName);
            var banner = (AdBanner)sender;

            // Each toggle of IsEnabled builds a new banner or hides the current one, and errors
            // are only logged or ignored.
            if (e.PropertyName == "IsEnabled")
            {
                if (Element.IsEnabled)
                {
                    try
                    {
                        LoadAd();
                    }
                    catch (Exception ex)
                    {
                        Debug.Print(ex.Message);
                    }
                }
                else
                {
                    try
                    {
                        UnLoadAd();
                    }
                    catch
                    {

                    }
                }
            }
            else if ((e.PropertyName == "Renderer" || (e.PropertyName == "AdUnitId")))
			{
                // With ad removal purchased, no banner is built and the element takes no height.
                if (PurchaseManager.AdRemovalLocalPurchaseIsActive())
                {
                    Element.HeightRequest = 0;
                }
                else
                {
				    Device.BeginInvokeOnMainThread(() =>
				    {
                        try
                        {
                            if (banner.AdUnitId != null)
                            {
                                // An empty unit id is ignored, and IsOnNewElement is left set, so
                                // a later non-empty AdUnitId still triggers the first build.
                                if ((banner.AdUnitId != "") && IsOnNewElement)
                                {
                                    IsOnNewElement = false;

                                    adView = CreateNativeAdControl();
                                    SetNativeControl(adView);
                                    Element.HeightRequest = adView.AdSize.Height;
                                }
                            }
                        }
                        catch(Exception ex)
                        {
                            Debug.Print(ex.Message);
                        }
                    });
                }
			}

			// The base call runs after the ad handling, while the banner work itself is only
			// queued to the main thread.
			base.OnElementPropertyChanged(sender, e);
		}

        protected override void OnElementChanged(ElementChangedEventArgs<AdBanner> e)
        {
			base.OnElementChanged(e);

            // Only a non-null new element arms the first-build flag; detaching leaves it
            // unchanged.
            if (e.NewElement != null)
            {
                IsOnNewElement = true;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Xamarin.Essentials.DeviceDisplay.MainDisplayInfoChanged -= DeviceDisplay_MainDisplayInfoChanged;
                Alnofen.App.AppPauseStateChanged -= App_AppPauseStateChanged;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Returns as soon as the request is sent; the load result only reaches the listener
        /// handlers, which log it. The previous view is destroyed before the new one is assigned,
        /// so only one live banner is kept.
        /// </summary>
        private Android.Gms.Ads.AdView CreateNativeAdControl()
        {
            string AdId = Element.AdUnitId;

            BannerListener BannerListener = new BannerListener();
            BannerListener.AdFailedLoad += BannerListener_AdFailedLoad;
            BannerListener.AdLoaded += BannerListener_AdLoaded;


            Debug.Print("Sending android ad request");

            // The size is computed from the current display, so a rebuild after rotation picks up
            // the new width.
            var adSize = GetAdSize();
            adView?.Destroy();
            adView = new Android.Gms.Ads.AdView(Context) { AdSize = adSize, AdUnitId = AdId, AdListener = BannerListener };
            adView.SetLayerType(Android.Views.LayerType.Software, null);

            adView.LoadAd(new AdRequest.Builder().Build());

            return adView;
        }

        /// <summary>
        /// Width in dp is pixel width divided by density, truncated: 1080 px at density 2.75 gives
        /// 392.7, which becomes 392. Landscape passes a fixed -1 instead, and any other orientation
        /// value uses the current-orientation variant with the computed width.
        /// </summary>
        private AdSize GetAdSize()
        {
            var Density = DeviceDisplay.MainDisplayInfo.Density;
            var screenWidth = DeviceDisplay.MainDisplayInfo.Width;
            var adWidth = (int)(screenWidth / Density);

            if (DeviceDisplay.MainDisplayInfo.Orientation == DisplayOrientation.Portrait)
            {
                return AdSize.GetPortraitAnchoredAdaptiveBannerAdSize(Android.App.Application.Context, adWidth);
            }
            else if (DeviceDisplay.MainDisplayInfo.Orientation == DisplayOrientation.Landscape)
            {
                return AdSize.GetLandscapeAnchoredAdaptiveBannerAdSize(Android.App.Application.Context, -1);
            }
            else
            {
                return AdSize.GetCurrentOrientationAnchoredAdaptiveBannerAdSize(Android.App.Application.Context, adWidth);
            }
        }

        private void BannerListener_AdFailedLoad(object sender, EventArgs e)
        {
            // The cast holds because BannerListener raises AdFailedLoad with the LoadAdError as
            // the sender.
            var aderror = (LoadAdError)sender;
            Debug.Print($"android ad has failed, message = {aderror.Message}");
        }

        private void BannerListener_AdLoaded(object sender, EventArgs e)
        {
            Debug.Print("Ad is perfercly loaded");
        }

}
}
