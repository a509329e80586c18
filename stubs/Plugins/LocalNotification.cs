// Stand-in for Plugin.LocalNotification (the notification center the app's NotificationManager uses) and for
// Plugin.LocalNotificationLibrary (which tells the app that the user tapped a notification). Notifications go to
// the phone's list (Phone.Notifications, shown on the text screen); `notify` on the screen taps the newest one.
using System;
using System.Linq;
using System.Threading.Tasks;
using Stubs.Phone;

namespace Plugin.LocalNotification
{
    public enum NotificationRepeat
    {
        No
    }

    public class NotificationRequestSchedule
    {
        public DateTime? NotifyTime { get; set; }

        public NotificationRepeat RepeatType { get; set; }
    }

    public class NotificationRequest
    {
        public int NotificationId { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public string ReturningData { get; set; }

        public NotificationRequestSchedule Schedule { get; set; } = new NotificationRequestSchedule();
    }

    public interface INotificationService
    {
        Task<bool> Show(NotificationRequest request);

        bool Cancel(params int[] notificationIdList);

        bool CancelAll();
    }

    public static class NotificationCenter
    {
        public static INotificationService Current { get; } = new PhoneNotificationService();

        sealed class PhoneNotificationService : INotificationService
        {
            public Task<bool> Show(NotificationRequest request)
            {
                Cancel(request.NotificationId);
                // A request with a NotifyTime goes into Phone.Notifications at once, with When set
                // to that time, and RepeatType is never read; the real plugin posts the
                // notification only when that time comes.
                var when = request.Schedule?.NotifyTime;
                lock (Phone.Notifications)
                {
                    Phone.Notifications.Add(new Notification
                    {
                        Id = request.NotificationId,
                        Title = request.Title,
                        Text = request.Description,
                        When = when ?? DateTime.Now,
                        Data = request.ReturningData
                    });
                }
                Phone.SaveNotifications();
                if (when == null)
                    Phone.Log("notification shown: " + request.Title);
                else
                    Phone.Log("notification scheduled: " + request.Title + " at " + when.Value.ToString("yyyy-MM-dd HH:mm"));
                return Task.FromResult(true);
            }

            public bool Cancel(params int[] notificationIdList)
            {
                lock (Phone.Notifications) Phone.Notifications.RemoveAll(n => notificationIdList.Contains(n.Id));
                Phone.SaveNotifications();
                return true;
            }

            public bool CancelAll()
            {
                lock (Phone.Notifications) Phone.Notifications.Clear();
                Phone.SaveNotifications();
                Phone.Log("notifications cancelled");
                return true;
            }
        }
    }
}

namespace Plugin.LocalNotificationLibrary
{
    public interface ILocalNotificationLibrary
    {
        /// <summary>Raised on the UI thread when the user taps a notification, with the notification's returning data.</summary>
        event EventHandler<string> NotificationTapped;

        /// <summary>Called by the activity once the app is loaded (Android passes its Intent); delivers a tap that came before.</summary>
        void CompletedAppLoad(object intent);
    }

    public static class CrossLocalNotificationLibrary
    {
        public static ILocalNotificationLibrary Current { get; } = new PhoneNotificationLibrary();

        sealed class PhoneNotificationLibrary : ILocalNotificationLibrary
        {
            readonly object gate = new object();
            bool loaded;
            Notification waiting;

            public PhoneNotificationLibrary()
            {
                Phone.NotificationTapped += Tapped;
                waiting = Phone.LaunchNotification;
            }

            public event EventHandler<string> NotificationTapped;

            public void CompletedAppLoad(object intent)
            {
                Notification tap;
                lock (gate)
                {
                    loaded = true;
                    tap = waiting;
                    waiting = null;
                }
                if (tap != null)
                    Raise(tap);
            }

            void Tapped(Notification notification)
            {
                lock (gate)
                {
                    if (!loaded)
                    {
                        waiting = notification;
                        return;
                    }
                }
                Raise(notification);
            }

            void Raise(Notification notification)
            {
                if (Phone.IsMainThread)
                    NotificationTapped?.Invoke(this, notification.Data);
                else
                    Phone.Post(() => NotificationTapped?.Invoke(this, notification.Data));
            }
        }
    }
}

namespace Plugin.LocalNotificationLibrary.MyAndroid
{
    public static class InitialConditions
    {
        /// <summary>The small icon (an Android resource id) that notifications show.</summary>
        public static int DefaultIcon { get; private set; }

        public static void SetDefaultIcon(int resourceId)
        {
            DefaultIcon = resourceId;
        }
    }
}
