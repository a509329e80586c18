// Stand-in for Plugin.LatestVersion (the members the app calls). The store can't be reached, so the check is not
// supported here (IsSupported is false) and asking for the latest version fails; the installed version is AppInfo's.
using System;
using System.Threading.Tasks;
using Stubs.Phone;

namespace Plugin.LatestVersion
{
    public interface ILatestVersion
    {
        string InstalledVersionNumber { get; }

        Task<string> GetLatestVersionNumber();

        Task OpenAppInStore();
    }

    public static class CrossLatestVersion
    {
        public static bool IsSupported => false;

        public static ILatestVersion Current { get; } = new StoreLatestVersion();

        sealed class StoreLatestVersion : ILatestVersion
        {
            public string InstalledVersionNumber => Xamarin.Essentials.AppInfo.VersionString;

            public Task<string> GetLatestVersionNumber() =>
                Task.FromException<string>(new InvalidOperationException("The store can't be reached"));

            public Task OpenAppInStore()
            {
                Phone.Log("opened: the app's store page");
                return Task.CompletedTask;
            }
        }
    }
}
