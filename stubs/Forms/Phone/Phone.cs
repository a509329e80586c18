// Stand-in for the phone itself, shared by every stand-in: its one UI thread, the dialog that is open on its screen,
// what the device was asked to do (shared, copied, opened, saved, notified, ad shown), its notifications and
// shortcuts, and its storage folders. The text screen (Screen.cs) shows all of it and feeds it the user's input.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Stubs.Phone
{
    public static class Phone
    {
        static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        static readonly List<string> log = new List<string>();
        static int mainThreadId = -1;

        /// <summary>The device's storage (Preferences, app data, cache, Pictures): ALNOFEN_DEVICE_DIR.</summary>
        public static string DeviceFolder =>
            Directory.CreateDirectory(Environment.GetEnvironmentVariable("ALNOFEN_DEVICE_DIR")
                ?? Path.Combine(Path.GetTempPath(), "alnofen-device")).FullName;

        /// <summary>The Firestore replacement's data file: ALNOFEN_SERVER_FILE.</summary>
        public static string ServerFile =>
            Environment.GetEnvironmentVariable("ALNOFEN_SERVER_FILE") ?? Path.Combine(DeviceFolder, "server.json");

        /// <summary>Makes the calling thread the UI thread: awaits on it come back to it through the queue.</summary>
        public static void BecomeMainThread()
        {
            mainThreadId = Environment.CurrentManagedThreadId;
            SynchronizationContext.SetSynchronizationContext(new UiContext());
        }

        public static bool IsMainThread => Environment.CurrentManagedThreadId == mainThreadId;

        /// <summary>Posts work to the UI thread.</summary>
        public static void Post(Action action) => queue.Add(action);

        /// <summary>Runs on the UI thread what was posted to it, until nothing more comes for quietMs.</summary>
        public static void RunPending(int quietMs = 150)
        {
            while (queue.TryTake(out var action, quietMs))
                action();
        }

        /// <summary>Runs one action posted to the UI thread if one comes within waitMs (the screen's settling).</summary>
        public static bool RunOne(int waitMs)
        {
            if (!queue.TryTake(out var action, waitMs))
                return false;
            action();
            return true;
        }

        /// <summary>Runs the UI thread for a while (the screen's `wait`).</summary>
        public static void RunFor(TimeSpan time)
        {
            var end = DateTime.UtcNow + time;
            while (DateTime.UtcNow < end)
            {
                var left = (int)Math.Max(0, (end - DateTime.UtcNow).TotalMilliseconds);
                if (queue.TryTake(out var action, left))
                    action();
            }
            RunPending();
        }

        /// <summary>Notes what the device was asked to do; the screen prints it once.</summary>
        public static void Log(string line)
        {
            lock (log) log.Add(line);
        }

        public static List<string> TakeLog()
        {
            lock (log)
            {
                var lines = new List<string>(log);
                log.Clear();
                return lines;
            }
        }

        /// <summary>The loading indicator's text while it is shown.</summary>
        public static string Loading { get; set; }

        /// <summary>Open dialogs, newest last; the screen shows the newest, and `answer` closes it.</summary>
        public static readonly List<Dialog> Dialogs = new List<Dialog>();

        /// <summary>Shows a dialog and gives the text of the button pressed, or the prompt's text (null when cancelled).</summary>
        public static Task<string> ShowDialog(Dialog dialog)
        {
            lock (Dialogs) Dialogs.Add(dialog);
            return dialog.Answer.Task;
        }

        public static Dialog CurrentDialog
        {
            get { lock (Dialogs) return Dialogs.Count > 0 ? Dialogs[Dialogs.Count - 1] : null; }
        }

        /// <summary>Answers the open dialog: a button's text, or for a prompt its text (a button's text presses it).</summary>
        public static bool Answer(string text)
        {
            var dialog = CurrentDialog;
            if (dialog == null) return false;
            lock (Dialogs) Dialogs.Remove(dialog);
            if (dialog.IsPrompt)
                dialog.Answer.TrySetResult(text == dialog.Cancel ? null : text == dialog.Accept ? dialog.Text : text);
            else
                dialog.Answer.TrySetResult(text);
            return true;
        }

        /// <summary>Notifications that the app scheduled or showed, newest last.</summary>
        public static readonly List<Notification> Notifications = new List<Notification>();

        /// <summary>A notification tapped while the app was not running: it starts the app, which gets the tap once loaded.</summary>
        public static Notification LaunchNotification { get; set; }

        static string NotificationsFile => Path.Combine(DeviceFolder, "notifications.json");

        /// <summary>The notifications stay on the phone between runs of the app.</summary>
        public static void SaveNotifications()
        {
            lock (Notifications) File.WriteAllText(NotificationsFile, System.Text.Json.JsonSerializer.Serialize(Notifications));
        }

        public static void LoadNotifications()
        {
            lock (Notifications)
            {
                Notifications.Clear();
                if (File.Exists(NotificationsFile))
                    Notifications.AddRange(System.Text.Json.JsonSerializer.Deserialize<List<Notification>>(File.ReadAllText(NotificationsFile)));
            }
        }

        /// <summary>Raised when the user taps a notification (`notify`), with its returning data.</summary>
        public static event Action<Notification> NotificationTapped;

        public static bool TapNewestNotification()
        {
            Notification newest;
            lock (Notifications) newest = Notifications.Count > 0 ? Notifications[Notifications.Count - 1] : null;
            if (newest == null) return false;
            NotificationTapped?.Invoke(newest);
            return true;
        }

        /// <summary>The app's shortcuts (id, title) as the app set them.</summary>
        public static readonly List<KeyValuePair<string, string>> Shortcuts = new List<KeyValuePair<string, string>>();

        /// <summary>Raised when the user picks an app shortcut (`action ID`).</summary>
        public static event Action<string> ShortcutPicked;

        public static void PickShortcut(string id) => ShortcutPicked?.Invoke(id);

        sealed class UiContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => queue.Add(() => d(state));
            public override void Send(SendOrPostCallback d, object state)
            {
                if (IsMainThread) d(state);
                else
                {
                    var done = new ManualResetEventSlim();
                    queue.Add(() => { d(state); done.Set(); });
                    done.Wait();
                }
            }
            public override SynchronizationContext CreateCopy() => this;
        }
    }

    public class Dialog
    {
        public string Title { get; set; }
        public string Message { get; set; }
        /// <summary>The buttons, in the order shown (for an action sheet: its choices, then cancel and destructive).</summary>
        public List<string> Buttons { get; } = new List<string>();
        public bool IsPrompt { get; set; }
        public string Placeholder { get; set; }
        /// <summary>A prompt's current text.</summary>
        public string Text { get; set; }
        public string Accept { get; set; }
        public string Cancel { get; set; }
        public TaskCompletionSource<string> Answer { get; } =
            new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
    }

    public class Notification
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
        public DateTime When { get; set; }
        public string Data { get; set; }
    }
}
