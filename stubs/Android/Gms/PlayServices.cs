// Stand-in for Google Play services' base, tasks and task extensions (Xamarin.GooglePlayServices.Basement/Tasks):
// a plain stand-in; Play services are present on the device.
using System.Runtime.CompilerServices;
using Android.Content;

namespace Android.Gms.Common
{
    public static class ConnectionResult
    {
        public const int Success = 0;
        public const int ServiceMissing = 1;
    }

    public class GoogleApiAvailability : Java.Lang.Object
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

        /// <summary>
        /// Always gives Success, unlike Play services, which checks the device for missing or
        /// outdated services.
        /// </summary>
        public int IsGooglePlayServicesAvailable(Context context) => ConnectionResult.Success;

        /// <summary>
        /// Only ServiceMissing counts here, while Play services also counts codes such as an update
        /// being required.
        /// </summary>
        public bool IsUserResolvableError(int errorCode) => errorCode == ConnectionResult.ServiceMissing;

        public Android.App.Dialog GetErrorDialog(Android.App.Activity activity, int errorCode, int requestCode)
        {
            return new Android.App.Dialog { Title = "Google Play services", Message = "Google Play services are missing (error " + errorCode + ")." };
        }
    }
}

namespace Android.Gms.Tasks
{
    /// <summary>A Play services task: the result of an asynchronous call.</summary>
    public class Task : Java.Lang.Object
    {
        internal Task(System.Threading.Tasks.Task<Java.Lang.Object> task)
        {
            Inner = task;
        }

        internal System.Threading.Tasks.Task<Java.Lang.Object> Inner { get; }

        public Java.Lang.Object Result => Inner.Result;
    }

    public interface IOnCompleteListener
    {
        void OnComplete(Task task);
    }

    public interface IOnFailureListener
    {
        void OnFailure(Java.Lang.Exception e);
    }
}

namespace Android.Gms.Extensions
{
    public static class TasksExtensions
    {
        public static TaskAwaiter<Java.Lang.Object> GetAwaiter(this Android.Gms.Tasks.Task task) => task.Inner.GetAwaiter();
    }
}
