using System;
using System.Collections.Generic;

namespace Alnofen.Services
{
    /// <summary>
    /// Analytics and crash reports of the platform
    /// </summary>
    public interface CustomAnalytics
    {
        void TrackCrash(Exception e);

        void TrackCrashLog(string message);

        void TrackEvent(string eventName);

        void TrackEvent(string eventName, string paramName, object ParamValue);

        void TrackEvent(string eventName, Dictionary<string, object> Params);

        void TrackScreen(string screenName);
    }
}
