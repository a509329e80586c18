using Alnofen.Controls;
using Alnofen.Droid.Ads.NativeAdvanced;

[assembly: Xamarin.Forms.ExportRenderer(typeof(MyNativeAd), typeof(MyNativeAd_Droid))]
