using System;
using Xamarin.Forms;

namespace Alnofen.Controls
{
    /// <summary>
    /// Shows the native ad that the platform preloads (NativeAdLoaderDroid on Android).
    /// The platform's renderer listens to ParentAppearing.
    /// </summary>
    public class MyNativeAd : View
    {
        /// <summary>
        /// Static, so one call notifies every subscriber at once; both sender and args are null.
        /// </summary>
        public static event EventHandler ParentAppearing;

        public static void OnAppearing()
        {
            ParentAppearing?.Invoke(null, null);
        }

        public static void OnDisappearing()
        {
        }
    }
}
