/*
 * Wraps Xamarin.Essentials sharing, clipboard, email, connectivity, browser and launcher features
 * behind static calls, plus store rating through a DependencyService implementation. The share and
 * clipboard methods return true once the platform call completes; failures surface as exceptions,
 * not as false. The three social methods share OpenApp, which tries an app deep link first. It
 * opens the web URL in the browser only when no app accepts the link.
 */
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Alnofen.Helper
{
    public static class DeviceUtility
    {
        public static string AppVersion { get; private set; }

        static DeviceUtility()
        {
             // Computed once, when the class is first used; for example, version 1.2 gives "V
             // 1.2".
             AppVersion = "V " + AppInfo.VersionString;
        }

        public async static Task<bool> ShareTheText(string text, string title)
        {
            await Share.RequestAsync(new ShareTextRequest
            {
                Text = text,
                Title = title
            });

            return true;
        }

        public async static Task<bool> ShareFile(string FilePath, string title)
        {
            await Share.RequestAsync(new ShareFileRequest
            {
                Title = title,
                File = new ShareFile(FilePath)
            });

            return true;
        }

        public async static Task<bool> ShareTheUri(string uri, string title)
        {
            await Share.RequestAsync(new ShareTextRequest
            {
                Uri = uri,
                Title = title
            });

            return true;
        }

        public async static Task<bool> ClipBoardSet(string text)
        {
            await Clipboard.SetTextAsync(text);

            return true;
        }

        public async static Task SendEmail(string subject, string body, string recipient)
        {
            // The single recipient is wrapped in an array to seed the To list, so a null recipient
            // becomes one null entry.
            var recipients = new[] { recipient };

            try
            {
                var message = new EmailMessage
                {
                    Subject = subject,
                    Body = body,
                    To = new System.Collections.Generic.List<string>(recipients)
                };
                await Email.ComposeAsync(message);
            }
            catch (FeatureNotSupportedException ex)
            {
                // Both the not-supported case and every other exception are caught and only
                // logged, so SendEmail completes normally even on devices without a mail composer.
                Debug.Print("Email is not supported on this device\n" + ex.ToString());
            }
            catch (System.Exception ex)
            {
                Debug.Print(ex);
            }
        }

        public static bool NetworkIsConnected()
        {
            // Only full Internet access counts; ConstrainedInternet, Local and None all give
            // false.
            if (Connectivity.NetworkAccess == NetworkAccess.Internet) return true;
            return false;
        }

        public async static Task OpenBrowser(System.Uri uri)
        {
            await Browser.OpenAsync(uri, BrowserLaunchMode.SystemPreferred);
        }

        public static void RateAppStore()
        {
            // Resolves IDeviceInfo on every call; if no implementation is registered, Get returns
            // null and this call throws.
            DependencyService.Get<Services.IDeviceInfo>().RateInStore();
        }

        /// <summary>
        /// async void, like OpenInsta and OpenFB, so callers can neither await completion nor catch
        /// its exceptions.
        /// </summary>
        public static async void OpenTwitter(string TwitterUserID, string TwitterUserUrl)
        {
            Debug.Print("Attempting to go twitter");
            await OpenApp(new System.Uri("twitter://user?user_id=" + TwitterUserID), TwitterUserUrl);
        }

        public static async void OpenInsta(string instaUserID, string instaUserUrl)
        {
            Debug.Print("Attempting to go instagram");
            await OpenApp(new System.Uri("instagram://user?username=" + instaUserID), instaUserUrl);
        }

        public static async void OpenFB(string FbUserID, string FbUserUrl)
        {
            Debug.Print("Attempting to go facebook");
            await OpenApp(new System.Uri("fb://page/" + FbUserID), FbUserUrl);
        }

        private static async Task OpenApp(System.Uri uri, string link)
        {
            // TryOpenAsync returns false when no installed app handles the URI scheme; only then
            // is the web link turned into a Uri and opened.
            if (await Launcher.TryOpenAsync(uri) == false)
            {
                Debug.Print("User does not have App installed on Device");
                await OpenBrowser(new System.Uri(link));
            }
        }
    }
}
