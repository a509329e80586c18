/*
 * Sends analytics events, screen names and crash reports to a platform CustomAnalytics service
 * resolved through DependencyService, and sends events and crashes to App Center as well. Spaces
 * become underscores only for the custom service.
 */
using System;
using Alnofen.Services;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;

namespace Alnofen.Helper
{
    public static class MyAnalytics
    {
        public static void TrackEvent(string eventName)
        {
            // App Center gets the name before spaces are replaced, so "Open Hymn" goes there while
            // "Open_Hymn" goes to the custom service.
            Analytics.TrackEvent(eventName);
            eventName = eventName.Replace(' ', '_');
            DependencyService.Get<CustomAnalytics>().TrackEvent(eventName);
        }

        public static void TrackCrashLog(string message)
        {
            message = message.Replace(' ', '_');
            DependencyService.Get<CustomAnalytics>().TrackCrashLog(message);
        }

        public static void TrackScreen(string screenName)
        {
            screenName = screenName.Replace(' ', '_');
            DependencyService.Get<CustomAnalytics>().TrackScreen(screenName);
        }

        public static void TrackCrash(Exception e)
        {
            Crashes.TrackError(e);
            DependencyService.Get<CustomAnalytics>().TrackCrash(e);
        }

        public static void Initialise()
        {
            // Starts App Center with its Analytics and Crashes modules, using per-platform keys
            // packed into one string.
            AppCenter.Start("ios=YOUR_IOS_APP_SECRET;uwp=YOUR_UWP_APP_SECRET;android=YOUR_ANDROID_APP_SECRET;", typeof(Analytics), typeof(Crashes));
        }
    }
}
