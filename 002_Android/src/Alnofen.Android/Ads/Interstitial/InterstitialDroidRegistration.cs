using Alnofen.Droid.Ads.Interstitial;

[assembly: Xamarin.Forms.Dependency(typeof(InterstitialDroid))]
