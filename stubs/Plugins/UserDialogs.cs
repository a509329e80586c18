// Stand-in for Acr.UserDialogs (the members the app calls): prompts and action sheets are dialogs on the phone's screen
// (Phone.ShowDialog), the loading indicator is Phone.Loading, and toasts are noted in the device log.
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Stubs.Phone;

namespace Acr.UserDialogs
{
    public enum InputType
    {
        Default
    }

    public class PromptConfig
    {
        public InputType InputType { get; set; }

        public string OkText { get; set; } = "Ok";

        public string CancelText { get; set; } = "Cancel";

        public string Title { get; set; }

        public string Message { get; set; }

        public string Placeholder { get; set; }
    }

    public class PromptResult
    {
        public PromptResult(bool ok, string text)
        {
            Ok = ok;
            Text = text;
        }

        public bool Ok { get; }

        public string Text { get; }
    }

    public class ToastConfig
    {
        public ToastConfig(string message)
        {
            Message = message;
        }

        public string Message { get; set; }

        public TimeSpan Duration { get; set; } = TimeSpan.FromSeconds(2.5);

        public ToastConfig SetDuration(TimeSpan duration)
        {
            Duration = duration;
            return this;
        }
    }

    public interface IUserDialogs
    {
        Task<PromptResult> PromptAsync(PromptConfig config, CancellationToken? cancelToken = null);

        Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons);

        void ShowLoading(string title = null);

        void HideLoading();

        void Toast(ToastConfig config);
    }

    public static class UserDialogs
    {
        /// <summary>Android: the activity that shows the dialogs. Here the phone's screen shows them, so it is only kept.</summary>
        public static void Init(object activity)
        {
        }

        public static IUserDialogs Instance { get; } = new PhoneUserDialogs();

        sealed class PhoneUserDialogs : IUserDialogs
        {
            /// <summary>
            /// cancelToken is ignored here and in ActionSheetAsync, so cancelling the token never
            /// closes the dialog, whereas Acr.UserDialogs dismisses it on cancellation.
            /// </summary>
            public async Task<PromptResult> PromptAsync(PromptConfig config, CancellationToken? cancelToken = null)
            {
                var dialog = new Dialog
                {
                    Title = config.Title,
                    Message = config.Message,
                    IsPrompt = true,
                    Placeholder = config.Placeholder,
                    Text = "",
                    Accept = config.OkText,
                    Cancel = config.CancelText
                };
                dialog.Buttons.Add(config.OkText);
                dialog.Buttons.Add(config.CancelText);
                var answer = await Phone.ShowDialog(dialog);
                return new PromptResult(answer != null, answer ?? dialog.Text ?? "");
            }

            public Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons)
            {
                var dialog = new Dialog { Title = title, Cancel = cancel };
                dialog.Buttons.AddRange((buttons ?? new string[0]).Concat(new[] { cancel, destructive }).Where(b => !string.IsNullOrEmpty(b)));
                return Phone.ShowDialog(dialog);
            }

            public void ShowLoading(string title = null)
            {
                Phone.Loading = title ?? "";
                Phone.Log("loading shown: " + Phone.Loading);
            }

            public void HideLoading()
            {
                Phone.Loading = null;
            }

            /// <summary>
            /// Duration is ignored and nothing shows on the screen; Acr.UserDialogs displays the
            /// toast for that long.
            /// </summary>
            public void Toast(ToastConfig config)
            {
                Phone.Log("toast: " + config.Message);
            }
        }
    }
}
