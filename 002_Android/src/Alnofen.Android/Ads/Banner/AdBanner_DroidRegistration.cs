using Alnofen.Controls;
using CrossApp.Droid.Ads.Banner;

[assembly: Xamarin.Forms.ExportRenderer(typeof(AdBanner), typeof(AdBanner_Droid))]
