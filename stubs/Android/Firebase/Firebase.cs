// Stand-in for Firebase for Android (Xamarin.Firebase.Analytics, .Crashlytics, .Installations): analytics and crash
// reporting do nothing; the installation id is made once per device and kept in the device folder.
using System;
using System.IO;
using System.Security.Cryptography;
using Android.Content;
using Android.OS;
using Stubs.Phone;

namespace Firebase.Analytics
{
    public class FirebaseAnalytics : Java.Lang.Object
    {
        static readonly FirebaseAnalytics instance = new FirebaseAnalytics();

        public static FirebaseAnalytics GetInstance(Context context) => instance;

        public void LogEvent(string name, Bundle parameters)
        {
        }
    }
}

namespace Firebase.Crashlytics
{
    public class FirebaseCrashlytics : Java.Lang.Object
    {
        public static FirebaseCrashlytics Instance { get; } = new FirebaseCrashlytics();

        public void RecordException(Java.Lang.Throwable throwable)
        {
        }

        public void Log(string message)
        {
        }
    }
}

namespace Firebase.Installations
{
    public class FirebaseInstallations : Java.Lang.Object
    {
        public static FirebaseInstallations Instance { get; } = new FirebaseInstallations();

        /// <summary>The installation id: made on first use and kept in the device folder's installation-id file.</summary>
        public Android.Gms.Tasks.Task GetId()
        {
            var path = Path.Combine(Phone.DeviceFolder, "installation-id");
            if (!File.Exists(path))
            {
                var id = Convert.ToBase64String(RandomNumberGenerator.GetBytes(17)).Replace('+', '-').Replace('/', '_').Substring(0, 22);
                File.WriteAllText(path, id);
            }
            var fid = File.ReadAllText(path).Trim();
            return new Android.Gms.Tasks.Task(System.Threading.Tasks.Task.FromResult<Java.Lang.Object>(new Java.Lang.String(fid)));
        }
    }
}
