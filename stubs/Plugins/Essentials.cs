// Stand-in for Xamarin.Essentials (the members the app calls): Preferences and SecureStorage kept in JSON files in the
// device folder, AppInfo, DeviceInfo, DeviceDisplay, Connectivity, MainThread (the phone's UI thread), AppActions (the
// phone's shortcuts), and share, clipboard, e-mail, browser and launcher, which note what the device was asked to do.
// Xamarin.Essentials.Platform takes Android types and lives in stubs/Android.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Stubs.Phone;

namespace Xamarin.Essentials
{
    /// <summary>A JSON object of key/values in a file of the device folder, read on each use and written on each change.</summary>
    class DeviceFile
    {
        readonly string name;
        readonly object gate = new object();

        public DeviceFile(string name)
        {
            this.name = name;
        }

        string FilePath => Path.Combine(Phone.DeviceFolder, name);

        JObject Load()
        {
            var path = FilePath;
            if (!File.Exists(path))
                return new JObject();
            using (var reader = new JsonTextReader(new StringReader(File.ReadAllText(path))) { DateParseHandling = DateParseHandling.None })
                return JObject.Load(reader);
        }

        public bool Contains(string key)
        {
            lock (gate) return Load().ContainsKey(key);
        }

        public T Get<T>(string key, T defaultValue)
        {
            lock (gate)
            {
                var token = Load()[key];
                return token == null || token.Type == JTokenType.Null ? defaultValue : token.ToObject<T>();
            }
        }

        public void Set(string key, object value)
        {
            lock (gate)
            {
                var data = Load();
                data[key] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
                File.WriteAllText(FilePath, data.ToString(Formatting.Indented));
            }
        }

        public bool Remove(string key)
        {
            lock (gate)
            {
                var data = Load();
                if (!data.Remove(key))
                    return false;
                File.WriteAllText(FilePath, data.ToString(Formatting.Indented));
                return true;
            }
        }
    }

    public static class Preferences
    {
        static readonly DeviceFile file = new DeviceFile("preferences.json");

        public static bool ContainsKey(string key) => file.Contains(key);

        public static void Remove(string key) => file.Remove(key);

        public static string Get(string key, string defaultValue) => file.Get(key, defaultValue);

        public static bool Get(string key, bool defaultValue) => file.Get(key, defaultValue);

        public static int Get(string key, int defaultValue) => file.Get(key, defaultValue);

        public static void Set(string key, string value)
        {
            if (value == null)
                file.Remove(key);
            else
                file.Set(key, value);
        }

        public static void Set(string key, bool value) => file.Set(key, value);

        public static void Set(string key, int value) => file.Set(key, value);
    }

    public static class SecureStorage
    {
        /// <summary>
        /// Values sit as plain JSON text in the device folder, whereas Xamarin.Essentials encrypts
        /// them with the platform keystore; keys are not checked here either, where the library
        /// throws ArgumentNullException for a null or blank key.
        /// </summary>
        static readonly DeviceFile file = new DeviceFile("securestorage.json");

        public static Task<string> GetAsync(string key) => Task.FromResult(file.Get<string>(key, null));

        public static Task SetAsync(string key, string value)
        {
            if (value == null)
                throw new ArgumentNullException(nameof(value));
            file.Set(key, value);
            return Task.CompletedTask;
        }
    }

    public static class AppInfo
    {
        /// <summary>
        /// A fixed "1.0", whereas Xamarin.Essentials reads the installed package's version name.
        /// </summary>
        public static string VersionString => "1.0";
    }

    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        readonly string name;

        DevicePlatform(string name)
        {
            this.name = name;
        }

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");

        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");

        public bool Equals(DevicePlatform other) => name == other.name;

        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);

        public override int GetHashCode() => name == null ? 0 : name.GetHashCode();

        public override string ToString() => name ?? "";

        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);

        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);
    }

    public static class DeviceInfo
    {
        /// <summary>
        /// Fixed answers: the app always sees an Android device made by "Stubs", whereas
        /// Xamarin.Essentials reports the real device's platform, maker and model.
        /// </summary>
        public static DevicePlatform Platform => DevicePlatform.Android;

        public static string Manufacturer => "Stubs";

        public static string Model => "Text Phone";
    }

    public enum DisplayOrientation
    {
        Unknown,
        Portrait,
        Landscape
    }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density, DisplayOrientation orientation)
        {
            Width = width;
            Height = height;
            Density = density;
            Orientation = orientation;
        }

        public double Width { get; }

        public double Height { get; }

        public double Density { get; }

        public DisplayOrientation Orientation { get; }
    }

    public class DisplayInfoChangedEventArgs : EventArgs
    {
        public DisplayInfoChangedEventArgs(DisplayInfo displayInfo)
        {
            DisplayInfo = displayInfo;
        }

        public DisplayInfo DisplayInfo { get; }
    }

    public static class DeviceDisplay
    {
        /// <summary>The phone's screen: 1080 x 2340 pixels at 2.75 pixels per unit, held upright (it never turns).</summary>
        public static DisplayInfo MainDisplayInfo => new DisplayInfo(1080, 2340, 2.75, DisplayOrientation.Portrait);

        /// <summary>Never raised: the screen never turns.</summary>
        public static event EventHandler<DisplayInfoChangedEventArgs> MainDisplayInfoChanged;
    }

    public enum NetworkAccess
    {
        Unknown,
        None,
        Internet
    }

    public static class Connectivity
    {
        /// <summary>The phone is online: the Firestore replacement's file stands for the server.</summary>
        public static NetworkAccess NetworkAccess => NetworkAccess.Internet;
    }

    public static class MainThread
    {
        public static bool IsMainThread => Phone.IsMainThread;

        public static void BeginInvokeOnMainThread(Action action)
        {
            if (Phone.IsMainThread)
                action();
            else
                Phone.Post(action);
        }
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
        public FeatureNotSupportedException()
        {
        }

        public FeatureNotSupportedException(string message) : base(message)
        {
        }
    }

    public class AppAction
    {
        public AppAction(string id, string title, string subtitle = null, string icon = null)
        {
            Id = id;
            Title = title;
            Subtitle = subtitle;
            Icon = icon;
        }

        public string Id { get; }

        public string Title { get; }

        public string Subtitle { get; }

        public string Icon { get; }
    }

    public class AppActionEventArgs : EventArgs
    {
        public AppActionEventArgs(AppAction appAction)
        {
            AppAction = appAction;
        }

        public AppAction AppAction { get; }
    }

    public static class AppActions
    {
        static readonly List<AppAction> actions = new List<AppAction>();

        static AppActions()
        {
            Phone.ShortcutPicked += ShortcutPicked;
        }

        public static event EventHandler<AppActionEventArgs> OnAppAction;

        public static Task SetAsync(params AppAction[] appActions)
        {
            lock (actions)
            {
                actions.Clear();
                actions.AddRange(appActions);
            }
            lock (Phone.Shortcuts)
            {
                Phone.Shortcuts.Clear();
                Phone.Shortcuts.AddRange(appActions.Select(a => new KeyValuePair<string, string>(a.Id, a.Title)));
            }
            Phone.Log("shortcuts set: " + string.Join(", ", appActions.Select(a => a.Id)));
            return Task.CompletedTask;
        }

        static void ShortcutPicked(string id)
        {
            AppAction action;
            lock (actions) action = actions.FirstOrDefault(a => a.Id == id);
            if (action == null)
            {
                Phone.Log("no such shortcut: " + id);
                return;
            }
            Phone.Post(() => OnAppAction?.Invoke(null, new AppActionEventArgs(action)));
        }
    }

    public class ShareTextRequest
    {
        public string Text { get; set; }

        public string Title { get; set; }

        public string Uri { get; set; }
    }

    public class ShareFile
    {
        public ShareFile(string fullPath)
        {
            FullPath = fullPath;
        }

        public string FullPath { get; }
    }

    public class ShareFileRequest
    {
        public string Title { get; set; }

        public ShareFile File { get; set; }
    }

    public static class Share
    {
        public static Task RequestAsync(ShareTextRequest request)
        {
            var what = string.Join(" ", new[] { request.Text, request.Uri }.Where(s => !string.IsNullOrEmpty(s)));
            Phone.Log("shared: " + what + (string.IsNullOrEmpty(request.Title) ? "" : " (" + request.Title + ")"));
            return Task.CompletedTask;
        }

        public static Task RequestAsync(ShareFileRequest request)
        {
            var path = request.File?.FullPath;
            if (path == null || !System.IO.File.Exists(path))
                throw new FileNotFoundException("The file to share is not there", path);
            Phone.Log("shared file: " + path + (string.IsNullOrEmpty(request.Title) ? "" : " (" + request.Title + ")"));
            return Task.CompletedTask;
        }
    }

    public static class Clipboard
    {
        public static Task SetTextAsync(string text)
        {
            Phone.Log("copied: " + text);
            return Task.CompletedTask;
        }
    }

    public class EmailMessage
    {
        public string Subject { get; set; }

        public string Body { get; set; }

        public List<string> To { get; set; }
    }

    public static class Email
    {
        public static Task ComposeAsync(EmailMessage message)
        {
            Phone.Log("e-mail to " + string.Join(", ", message.To ?? new List<string>()) + ": " + message.Subject + "\n" + message.Body);
            return Task.CompletedTask;
        }
    }

    public enum BrowserLaunchMode
    {
        SystemPreferred,
        External
    }

    public static class Browser
    {
        /// <summary>
        /// launchMode is ignored and nothing opens, only a log line is written; Xamarin.Essentials
        /// uses the mode to choose between an in-app browser and the external one.
        /// </summary>
        public static Task OpenAsync(Uri uri, BrowserLaunchMode launchMode)
        {
            Phone.Log("opened: " + uri);
            return Task.CompletedTask;
        }
    }

    public static class Launcher
    {
        /// <summary>The phone has a browser and no other apps: web links open, other schemes (twitter://, fb://) do not.</summary>
        public static Task<bool> TryOpenAsync(Uri uri)
        {
            if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
                return Task.FromResult(false);
            Phone.Log("opened: " + uri);
            return Task.FromResult(true);
        }
    }
}
