/*
 * Sends crash reports and crash log lines to Firebase Crashlytics, and named events to Firebase
 * Analytics. Each working call wraps the Firebase call in a try block, so a Firebase failure never
 * reaches the caller. Crash calls drop errors silently, while event calls print a debug line.
 * Event parameters are always written into the bundle as strings.
 */
using System;
using System.Collections.Generic;
using Android.OS;
using Alnofen.Helper;
using Alnofen.Services;
using Firebase.Analytics;
using Firebase.Crashlytics;

namespace Alnofen.Droid.DeviceInfo
{
    public class CustomAnalyticsDroid : CustomAnalytics
    {
        public CustomAnalyticsDroid()
        {
        }

        public void TrackCrash(Exception e)
        {
            try
            {
                // RecordException takes a Java throwable, so the managed exception is converted
                // with Throwable.FromException first.
                FirebaseCrashlytics.Instance.RecordException(Java.Lang.Throwable.FromException(e));
            }
            catch
            {
            }
        }

        public void TrackCrashLog(string message)
        {
            try
            {
                FirebaseCrashlytics.Instance.Log(message);
            }
            catch
            {
            }
        }

        public void TrackEvent(string eventName)
        {
            try
            {
                FirebaseAnalytics analytics = FirebaseAnalytics.GetInstance(Android.App.Application.Context);
                // A null bundle logs the event with no parameters.
                analytics.LogEvent(eventName, null);
            }
            catch
            {
                Debug.Print("Could  not log event");
            }
        }

        public void TrackEvent(string eventName, string paramName, object ParamValue)
        {
            try
            {
                FirebaseAnalytics analytics = FirebaseAnalytics.GetInstance(Android.App.Application.Context);
                Bundle bundle = new Bundle();
                // A null ParamValue is stored as a null string through the ?. operator, so it does
                // not throw.
                bundle.PutString(paramName, ParamValue?.ToString());
                analytics.LogEvent(eventName, bundle);
            }
            catch
            {
                Debug.Print("Could  not log event");
            }
        }

        public void TrackEvent(string eventName, Dictionary<string, object> Params)
        {
            try
            {
                FirebaseAnalytics analytics = FirebaseAnalytics.GetInstance(Android.App.Application.Context);
                Bundle bundle = new Bundle();
                // A null Params dictionary throws here. The catch turns it into the debug message
                // only, and no event is logged.
                foreach (string key in Params.Keys)
                {
                    // The key comes from Keys, so the lookup always finds it.
                    Params.TryGetValue(key, out object value);
                    bundle.PutString(key, value?.ToString());
                }
                analytics.LogEvent(eventName, bundle);
            }
            catch
            {
                Debug.Print("Could  not log event");
            }
        }

        public void TrackScreen(string screenName)
        {
        }
    }
}
