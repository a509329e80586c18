// Stand-in for Android.OS (Mono.Android): bundles, the device's build (a current Android version), the power manager,
// file descriptors and the public storage folders (in the device folder).
using Stubs.Phone;

namespace Android.OS
{
    /// <summary>Only the analytics put values in a bundle, and analytics do nothing here: nothing reads them.</summary>
    public class Bundle : Java.Lang.Object
    {
        public void PutString(string key, string value)
        {
        }
    }

    public enum BuildVersionCodes
    {
        M = 23,
        Q = 29,
        Tiramisu = 33,
    }

    public static class Build
    {
        /// <summary>The phone's maker, the same that Xamarin.Essentials.DeviceInfo gives.</summary>
        public static string Manufacturer => Xamarin.Essentials.DeviceInfo.Manufacturer;

        public static class VERSION
        {
            /// <summary>
            /// Fixed at Tiramisu (33) here, whereas the real value is the device's API level.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;
        }
    }

    public class PowerManager : Java.Lang.Object
    {
        /// <summary>No app is on the battery-optimisation allow-list until the user puts it there.</summary>
        public bool IsIgnoringBatteryOptimizations(string packageName) => false;
    }

    public class ParcelFileDescriptor : Java.Lang.Object
    {
        internal ParcelFileDescriptor(Java.IO.FileDescriptor fileDescriptor)
        {
            FileDescriptor = fileDescriptor;
        }

        public Java.IO.FileDescriptor FileDescriptor { get; }

        /// <summary>Nothing is held open here: the descriptor is the file's path.</summary>
        public void Close()
        {
        }
    }

    public static class Environment
    {
        public static string DirectoryPictures => "Pictures";

        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
        {
            return new Java.IO.File(System.IO.Path.Combine(Phone.DeviceFolder, type));
        }
    }
}
