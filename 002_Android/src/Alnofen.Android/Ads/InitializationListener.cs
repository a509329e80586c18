/*
 * Implements the ads SDK's initialisation-complete callback; on completion it ignores the status
 * and only prints a debug message.
 */
using Android.Gms.Ads.Initialization;
using Alnofen.Helper;

namespace Alnofen.Droid.Ads
{
    public class InitializationListener : Java.Lang.Object, IOnInitializationCompleteListener
    {
        public void OnInitializationComplete(IInitializationStatus p0)
        {
            Debug.Print("Mobile ads initialised");
        }
    }
}
