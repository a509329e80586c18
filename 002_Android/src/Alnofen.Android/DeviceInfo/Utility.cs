/*
 * Checks which mobile services a device offers.
 */
using Android.App;
using Android.Content;
using Android.Gms.Common;
using Android.OS;

namespace CrossApp.Droid.DeviceInfo
{
    public class Utility
    {
        /// <summary>
        /// Returns true only on Success. For errors the user can resolve, it first shows the Play
        /// services dialog with request code 2404.
        /// </summary>
        public static  bool IsGooglePlayServicesAvailable(Activity activity)
        {
            GoogleApiAvailability googleApiAvailability = GoogleApiAvailability.Instance;
            int resultCode = googleApiAvailability.IsGooglePlayServicesAvailable(activity);
            if (resultCode != ConnectionResult.Success)
            {
                if (googleApiAvailability.IsUserResolvableError(resultCode))
                    googleApiAvailability.GetErrorDialog(activity, resultCode, 2404).Show();

                return false;
            }
            return true;
        }

        public static bool IsHuaweiMobileServicesAvailable(Context context)
        {
            // Always reports Huawei services as unavailable.
            return false;
        }

        static public bool isDeviceHuaweiManufacturer()
        {
            string manufacturer = Android.OS.Build.Manufacturer;
            // Lowercasing makes the match case-insensitive: "HUAWEI" matches.
            if (manufacturer.ToLower().Contains("huawei"))
            {
                return true;
            }

            return false;
        }
    }
}
