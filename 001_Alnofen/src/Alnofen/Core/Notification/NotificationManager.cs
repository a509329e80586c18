using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Alnofen.Core.LocalData;
using Alnofen.Helper;
using Alnofen.Models;
using Plugin.LocalNotification;

namespace Alnofen.Core.Notification
{
    /// <summary>
    /// Schedules a notification of the verse of the day for the coming days, when the user wants them
    /// </summary>
    public static class NotificationManager
    {
        /// <summary>
        /// Number of days scheduled ahead
        /// </summary>
        const int DaysAhead = 7;

        /// <summary>
        /// Hour of the day at which the verse is notified
        /// </summary>
        const int NotifyHour = 7;

        static readonly object locker = new object();

        /// <summary>
        /// Makes the scheduled notifications follow the user's setting
        /// </summary>
        public static void Initialise()
        {
            if (!AppSettings.VerseOfTheDayEnabled)
            {
                CancelAll();
            }
        }

        /// <summary>
        /// Schedules the daily verses of the coming days that are not scheduled yet
        /// </summary>
        public static void ManageNotifications()
        {
            if (!AppSettings.VerseOfTheDayEnabled)
            {
                return;
            }

            lock (locker)
            {
                try
                {
                    DateTime today = DateTime.Now.Date;
                    List<string> saved = AppSettings.SavedNotifications;
                    saved.RemoveAll(x => !DateTime.TryParseExact(x, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime day) || day < today);

                    List<DailyHymn> comingDays = ManageDailyHymns.GetDailyHymns()
                        .Where(x => x.Date.Date >= today && x.Date.Date < today.AddDays(DaysAhead) && x.HymnVerse != null)
                        .ToList();

                    foreach (DailyHymn hymn in comingDays)
                    {
                        string key = hymn.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                        DateTime notifyTime = hymn.Date.Date.AddHours(NotifyHour);
                        if (saved.Contains(key) || notifyTime < DateTime.Now)
                        {
                            continue;
                        }

                        NotificationCenter.Current.Show(new NotificationRequest
                        {
                            NotificationId = Convert.ToInt32(hymn.Date.ToString("yyyyMMdd", CultureInfo.InvariantCulture)),
                            Title = $"Hymn of the day: Sefela {hymn.Identifier}",
                            Description = hymn.HymnVerse.Paragraph,
                            ReturningData = hymn.Identifier,
                            Schedule = new NotificationRequestSchedule
                            {
                                NotifyTime = notifyTime,
                                RepeatType = NotificationRepeat.No
                            }
                        });
                        saved.Add(key);
                    }

                    AppSettings.SavedNotifications = saved;
                }
                catch (Exception e)
                {
                    MyAnalytics.TrackCrash(e);
                }
            }
        }

        /// <summary>
        /// Cancels every scheduled notification
        /// </summary>
        public static void CancelAll()
        {
            lock (locker)
            {
                NotificationCenter.Current.CancelAll();
                AppSettings.ClearSavedNotifications();
            }
        }
    }
}
