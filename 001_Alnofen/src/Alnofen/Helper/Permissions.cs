/*
 * Checks and requests storage and microphone permissions through the Plugin.Permissions
 * cross-platform API. RequestPermission shows an explanatory alert first and does not return the
 * outcome, so callers check IsGranted afterwards.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Alnofen.Helper
{
    public static class Permissions
    {
        public enum PermissionType
        {
            Storage,
            MicroPhone
        }

        public static async Task<bool> IsGranted(PermissionType permission)
        {
            switch (permission)
            {
                case PermissionType.Storage:
                    // Only Granted counts; any other status returns false.
                    return await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync<Plugin.Permissions.StoragePermission>() == Plugin.Permissions.Abstractions.PermissionStatus.Granted;
                case PermissionType.MicroPhone:
                    return await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync<Plugin.Permissions.MicrophonePermission>() == Plugin.Permissions.Abstractions.PermissionStatus.Granted;
            }

            // Reached only for a value outside the two enum members.
            return false;
        }

        public static async Task RequestPermission(PermissionType permission, string messageToUser, Page page)
        {
            // The alert is awaited, so the system prompt appears only after the user dismisses the
            // explanation.
            await UserDiologs.Alert("Requesting Permission", messageToUser, page);
            switch (permission)
            {
                case PermissionType.Storage:
                    // The resulting status is only written to debug output.
                    var storagepermissionstat = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionAsync<Plugin.Permissions.StoragePermission>();
                    Debug.Print($"Storage Permission = {storagepermissionstat}");
                    break;
                case PermissionType.MicroPhone:
                    var micropermissionstat = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionAsync<Plugin.Permissions.MicrophonePermission>();
                    Debug.Print($"Storage Permission = {micropermissionstat}");
                    break;
            };
        }
    }
}
