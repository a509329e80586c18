/*
 * Wraps Acr.UserDialogs and Xamarin.Forms alerts behind static helpers for prompts, alerts, action
 * sheets, loading overlays and toasts. The dialog service is taken once from UserDialogs.Instance
 * when the class is first used.
 */
using Acr.UserDialogs;
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Alnofen.Helper
{
    public static class UserDiologs
    {
        private static IUserDialogs dialogs = UserDialogs.Instance;

        public static async Task<string> PromptMessage(string title, string message, string placeholder,
            string Accept = "Send")
        {
            PromptResult prompt = await dialogs.PromptAsync(new PromptConfig
            {
                InputType = InputType.Default,
                OkText = Accept,
                CancelText = "Cancel",
                Message = message,
                Title = title,
                Placeholder = placeholder
            });

            // Cancel and an empty OK both yield an empty string.
            return prompt.Ok ? prompt.Text : "";
        }

        public static Task Alert(string title, string message, Page page, string Ok = "Ok")
        {
            // Uses the given page's own alert rather than the Acr dialog service.
            return page.DisplayAlert(title, message, Ok);
        }

        public static async Task<string> ActionSheet(string title, string accept, string cancel,
            params string[] buttons)
        {
            // Acr takes title, cancel, destructive, cancellation token and buttons in that order,
            // so accept is shown as the destructive button; the result is the chosen button's
            // text.
            return await dialogs.ActionSheetAsync(title, cancel, accept, null, buttons);
        }

        /// <summary>
        /// Show the loading screen with a message until the user closes it
        /// </summary>
        /// <param name="title"></param>
        public static void ShowLoading(string title = "")
        {
            try
            {
                // The catch covers only posting the work; the dialog call itself runs later on the
                // main thread, outside this try.
                Device.BeginInvokeOnMainThread(() => {
                    dialogs.ShowLoading(title);
                });
            }
            catch
            {
                Debug.Print("Not initialised");
            }
        }

        /// <summary>
        /// Hide the loading screen
        /// </summary>
        public static void HideLoading()
        {
            try
            {
                Device.BeginInvokeOnMainThread(() => {
                    dialogs.HideLoading();
                });
            }
            catch
            {
                Debug.Print("Not initialised");
            }
        }

        /// <summary>
        /// Show a notification on the UI
        /// </summary>
        /// <param name="title"></param>
        /// <param name="timeSpan">Expire Time</param>
        public static void ToastNotification(string title, TimeSpan timeSpan)
        {
            // Unlike the loading helpers, this runs on the caller's thread without posting to the
            // main thread.
            var config = new ToastConfig(title);
            config.SetDuration(timeSpan);
            dialogs.Toast(config);
        }
    }
}
