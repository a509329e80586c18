/*
 * Answers device capability questions for the shared app services: battery-optimization and doze
 * status, the Firebase installation ID, and opening the store page for rating. The power checks
 * run only on API 23 (BuildVersionCodes.M) and later. They go through the static
 * MainActivity.MyMainActivity, so that activity must exist before these calls. Notification,
 * permission and consent queries return a fixed true on this platform.
 */
using System.Threading.Tasks;
using Android.Content;
using Android.Gms.Extensions;
using Android.OS;
using Alnofen.Helper;
using Alnofen.Services;
using Firebase.Installations;

namespace Alnofen.Droid.DeviceInfo
{
    public class DeviceInfoDroid : IDeviceInfo
    {
        public bool IsBatteryOptimizationIgnored()
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                PowerManager powerManager = (PowerManager)MainActivity.MyMainActivity.GetSystemService(Context.PowerService);
                return powerManager.IsIgnoringBatteryOptimizations(MainActivity.MyMainActivity.PackageName);
            }
            // Below API 23 there is no per-app battery optimization, so the app is treated as
            // already exempt.
            return true;
        }

        public bool IsNotificationsEnabled()
        {
            return true;
        }

        public bool DeviceHasDoze()
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                return true;
            }
            return false;
        }

        public void LoadBatteryOptimizationWindow()
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                PowerManager powerManager = (PowerManager)MainActivity.MyMainActivity.GetSystemService(Context.PowerService);
                // The settings screen opens only while the app is still optimized. This action
                // shows the system's battery optimization list, not a dialog for this app alone.
                if (!powerManager.IsIgnoringBatteryOptimizations(MainActivity.MyMainActivity.PackageName))
                {
                    Intent intent = new Intent();
                    intent.SetAction("android.settings.IGNORE_BATTERY_OPTIMIZATION_SETTINGS");
                    MainActivity.MyMainActivity.StartActivity(intent);
                }
            }
        }

        public async Task<string> GetDeviceId()
        {
            // GetId returns a Java task. Awaiting it through Android.Gms.Extensions yields a Java
            // object, which is then cast to string.
            Java.Lang.Object id = await FirebaseInstallations.Instance.GetId();
            return (string)id;
        }

        public async Task<bool> RequestNotifiationPermission()
        {
            return true;
        }

        public bool IsNotificationsSupported()
        {
            return true;
        }

        public void RateInStore()
        {
            Debug.Print("Now in android rate app");
            string packageName = Android.App.Application.Context.PackageName;
            try
            {
                // The market scheme is handled by the Play Store app. If no app can handle it,
                // ActivityNotFoundException sends the user to the web URL instead. NewTask is
                // required because the activity is started from the application context rather
                // than from an activity.
                Intent intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("market://details?id=" + packageName));
                intent.AddFlags(ActivityFlags.NewTask);
                Android.App.Application.Context.StartActivity(intent);
            }
            catch (ActivityNotFoundException)
            {
                Intent intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("http://play.google.com/store/apps/details?id=" + packageName));
                intent.AddFlags(ActivityFlags.NewTask);
                Android.App.Application.Context.StartActivity(intent);
            }
        }

        public Task<bool> RequestConsentDenied()
        {
            return Task.FromResult(true);
        }

        public DeviceInfoDroid()
        {
        }
    }
}
