using System;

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

        void TrackScreen(string screenName);
    }
}
