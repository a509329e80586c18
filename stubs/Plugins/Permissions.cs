// Stand-in for Plugin.Permissions (the members the app calls). A permission starts denied; when the app asks, the
// phone's user grants it (noted in the device log) and the phone remembers it in the device folder's Preferences.
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;
using Stubs.Phone;

namespace Plugin.Permissions.Abstractions
{
    public enum PermissionStatus
    {
        Unknown,
        Denied,
        Granted
    }
}

namespace Plugin.Permissions
{
    public abstract class BasePermission
    {
        protected BasePermission(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class StoragePermission : BasePermission
    {
        public StoragePermission() : base("Storage")
        {
        }
    }

    public class MicrophonePermission : BasePermission
    {
        public MicrophonePermission() : base("Microphone")
        {
        }
    }

    public interface IPermissions
    {
        Task<PermissionStatus> CheckPermissionStatusAsync<T>() where T : BasePermission, new();

        Task<PermissionStatus> RequestPermissionAsync<T>() where T : BasePermission, new();
    }

    public static class CrossPermissions
    {
        public static IPermissions Current { get; } = new PhonePermissions();

        sealed class PhonePermissions : IPermissions
        {
            static string Key(BasePermission permission) => "Plugin.Permissions." + permission.Name;

            public Task<PermissionStatus> CheckPermissionStatusAsync<T>() where T : BasePermission, new()
            {
                var granted = Xamarin.Essentials.Preferences.Get(Key(new T()), false);
                return Task.FromResult(granted ? PermissionStatus.Granted : PermissionStatus.Denied);
            }

            public Task<PermissionStatus> RequestPermissionAsync<T>() where T : BasePermission, new()
            {
                var permission = new T();
                Phone.Log("permission asked: " + permission.Name);
                // Grants every request without a choice and stores it for good, whereas
                // Plugin.Permissions shows the system dialog and returns what the user picked.
                Xamarin.Essentials.Preferences.Set(Key(permission), true);
                return Task.FromResult(PermissionStatus.Granted);
            }
        }
    }
}
