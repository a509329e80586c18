/*
 * Turns AdMob AdListener callbacks into .NET events; AdFailedLoad passes the LoadAdError as the
 * sender, while AdLoaded passes null for both arguments.
 */
using System;
using Android.Gms.Ads;
using Alnofen.Helper;


namespace Alnofen.Droid.Ads.Banner
{
  public class BannerListener : AdListener
    {
        public event EventHandler AdLoaded;
        public event EventHandler AdFailedLoad;

        public override void OnAdLoaded()
        {
            base.OnAdLoaded();
            AdLoaded?.Invoke(null, null);
        }

        public override void OnAdFailedToLoad(LoadAdError p0)
        {
            base.OnAdFailedToLoad(p0);
            AdFailedLoad?.Invoke(p0, null);
        }
    }
}
