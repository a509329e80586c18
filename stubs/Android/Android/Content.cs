// Stand-in for Android.Content, Android.Content.PM and Android.Content.Res (Mono.Android): the context that app code
// is handed, intents (starting one is the device's part: the screen shows "opened: ..."), the content resolver with
// the gallery's MediaStore table (a saved picture is a real file in the device folder's Pictures), the package
// manager (only this app is installed), and the resources that aapt compiled (names and ids from the app's Resource
// class, files from the output's res folder).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content.PM;
using Android.Content.Res;
using Stubs.Phone;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string PowerService = "power";

        /// <summary>The package attribute of the app's AndroidManifest.xml (copied beside the program).</summary>
        public virtual string PackageName => Manifest.Package;

        public virtual Resources Resources => Resources.App;

        public virtual ContentResolver ContentResolver => ContentResolver.Device;

        public virtual PackageManager PackageManager => PackageManager.Device;

        public virtual Java.Lang.Object GetSystemService(string name)
        {
            // Only the power service exists in this stub; every other name gives null, whereas
            // Android returns its system services for names such as "window".
            return name == PowerService ? new Android.OS.PowerManager() : null;
        }

        /// <summary>The device opens what the intent names (the screen shows it); a component of an app that is not
        /// installed cannot be found.</summary>
        public virtual void StartActivity(Intent intent)
        {
            // Android throws ActivityNotFoundException whenever nothing resolves the intent; here
            // only a component in another package throws, and any other intent is just logged as
            // opened.
            if (intent.Component != null && intent.Component.PackageName != PackageName)
                throw new ActivityNotFoundException("No Activity found to handle " + intent);
            Phone.Log("opened: " + intent);
        }
    }

    static class Manifest
    {
        static string package;

        public static string Package
        {
            get
            {
                if (package == null)
                {
                    var path = Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml");
                    package = (string)XDocument.Load(path).Root.Attribute("package");
                }
                return package;
            }
        }
    }

    [Flags]
    public enum ActivityFlags
    {
        NewTask = 0x10000000,
    }

    public class ComponentName : Java.Lang.Object
    {
        public ComponentName(string pkg, string cls)
        {
            PackageName = pkg;
            ClassName = cls;
        }

        public string PackageName { get; }
        public string ClassName { get; }

        public override string ToString() => PackageName + "/" + ClassName;
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ExtraText = "android.intent.extra.TEXT";

        readonly Dictionary<string, string> extras = new Dictionary<string, string>();

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public ActivityFlags Flags { get; set; }
        public ComponentName Component { get; private set; }
        public string Type { get; private set; }

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent SetComponent(ComponentName component)
        {
            Component = component;
            return this;
        }

        public Intent SetType(string type)
        {
            Type = type;
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            extras[name] = value;
            return this;
        }

        /// <summary>Action, data, component, type and text, as the screen shows an opened intent.</summary>
        public override string ToString()
        {
            // Android prints an intent as "Intent { act=... dat=... }"; this stub joins the
            // non-empty parts with spaces and shows each extra by the last segment of its key.
            var parts = new List<string> { Action, Data?.ToString(), Component?.ToString(), Type };
            parts.AddRange(extras.Select(e => e.Key.Substring(e.Key.LastIndexOf('.') + 1).ToLowerInvariant() + "=" + e.Value));
            return string.Join(" ", parts.Where(p => !string.IsNullOrEmpty(p)));
        }
    }

    public class ActivityNotFoundException : Java.Lang.RuntimeException
    {
        public ActivityNotFoundException(string message) : base(message)
        {
        }
    }

    public class ContentValues : Java.Lang.Object
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public void Put(string key, string value) => values[key] = value;

        public void Put(string key, bool value) => values[key] = value;

        public void Put(string key, long value) => values[key] = value;

        public object Get(string key) => values.TryGetValue(key, out var value) ? value : null;

        public bool ContainsKey(string key) => values.ContainsKey(key);
    }

    /// <summary>The device's content resolver: the MediaStore images table is the device folder's Pictures.</summary>
    public class ContentResolver : Java.Lang.Object
    {
        internal static readonly ContentResolver Device = new ContentResolver();

        readonly Dictionary<string, string> rows = new Dictionary<string, string>();
        int lastRow;

        public Android.Net.Uri Insert(Android.Net.Uri url, ContentValues values)
        {
            // Only the external images table is accepted here; on Android the resolver hands any
            // URI to the provider that owns its authority.
            if (url.ToString() != Android.Provider.MediaStore.Images.Media.ExternalContentUri.ToString())
                throw new Java.Lang.RuntimeException("Unknown URL " + url);
            string path;
            if (values.ContainsKey(Android.Provider.MediaStore.Images.ImageColumns.Data))
            {
                path = (string)values.Get(Android.Provider.MediaStore.Images.ImageColumns.Data);
            }
            else
            {
                var folder = Path.Combine(Phone.DeviceFolder, (string)values.Get(Android.Provider.MediaStore.Images.ImageColumns.RelativePath) ?? "Pictures");
                Directory.CreateDirectory(folder);
                var mime = (string)values.Get(Android.Provider.MediaStore.Images.ImageColumns.MimeType) ?? "image/jpeg";
                var extension = mime.Substring(mime.IndexOf('/') + 1);
                // The file is named after the display name, else the time taken; the type's extension is added when it has none.
                var name = (values.Get(Android.Provider.MediaStore.Images.ImageColumns.DisplayName) ?? values.Get(Android.Provider.MediaStore.Images.ImageColumns.DateTaken) ?? Java.Lang.JavaSystem.CurrentTimeMillis()).ToString();
                if (Path.HasExtension(name))
                    (name, extension) = (Path.GetFileNameWithoutExtension(name), Path.GetExtension(name).Substring(1));
                path = Path.Combine(folder, name + "." + extension);
                for (int i = 1; File.Exists(path); i++)
                    path = Path.Combine(folder, name + " (" + i + ")." + extension);
                File.WriteAllBytes(path, new byte[0]);
            }
            var uri = Android.Net.Uri.Parse(url + "/" + ++lastRow);
            rows[uri.ToString()] = path;
            if (!(values.Get(Android.Provider.MediaStore.Images.ImageColumns.IsPending) is true))
                Saved(path);
            return uri;
        }

        public int Update(Android.Net.Uri uri, ContentValues values, string where, string[] selectionArgs)
        {
            // The where clause and its arguments are ignored here, and the row is picked by the
            // URI alone; Android passes the selection to the provider.
            if (!rows.TryGetValue(uri.ToString(), out var path)) return 0;
            if (values.Get(Android.Provider.MediaStore.Images.ImageColumns.IsPending) is false)
                Saved(path);
            return 1;
        }

        public Stream OpenOutputStream(Android.Net.Uri uri)
        {
            return new FileStream(PathOf(uri), FileMode.Create, FileAccess.Write);
        }

        public Android.OS.ParcelFileDescriptor OpenFileDescriptor(Android.Net.Uri uri, string mode)
        {
            // The mode is ignored here; Android opens the file for reading or writing as the mode
            // says.
            var path = PathOf(uri);
            if (!File.Exists(path)) throw new Java.IO.FileNotFoundException(path + ": open failed: ENOENT (No such file or directory)");
            return new Android.OS.ParcelFileDescriptor(new Java.IO.FileDescriptor(path));
        }

        string PathOf(Android.Net.Uri uri)
        {
            var text = uri.ToString();
            if (text.StartsWith("file://")) return System.Uri.UnescapeDataString(text.Substring(7));
            if (rows.TryGetValue(text, out var path)) return path;
            throw new Java.IO.FileNotFoundException("No content provider: " + text);
        }

        static void Saved(string path)
        {
            var shown = path.StartsWith(Phone.DeviceFolder) ? path.Substring(Phone.DeviceFolder.Length).TrimStart('/') : path;
            Phone.Log("saved to gallery: " + shown);
        }
    }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }

    public enum LaunchMode
    {
        SingleTop = 1,
    }

    public enum ScreenOrientation
    {
        Landscape = 0,
        Portrait = 1,
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenLayout = 0x100,
        UiMode = 0x200,
        ScreenSize = 0x400,
        SmallestScreenSize = 0x800,
    }

    [Flags]
    public enum PackageInfoFlags
    {
        MetaData = 0x80,
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; internal set; }
    }

    /// <summary>The device's package manager: the only app installed is this one.</summary>
    public class PackageManager : Java.Lang.Object
    {
        internal static readonly PackageManager Device = new PackageManager();

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            // Here any package other than this app's gives NameNotFoundException and the flags are
            // ignored; Android answers for every installed package.
            if (packageName != Manifest.Package) throw new NameNotFoundException(packageName);
            return new PackageInfo { PackageName = packageName };
        }

        public class NameNotFoundException : Java.Lang.Exception
        {
            public NameNotFoundException(string name) : base(name)
            {
            }
        }
    }
}

namespace Android.Content.Res
{
    /// <summary>The app's compiled resources: ids and names from the Resource class that aapt's R.java became (the
    /// assembly's [ResourceDesigner]), the files from the output's res folder.</summary>
    public class Resources : Java.Lang.Object
    {
        internal static readonly Resources App = new Resources();

        List<(int Id, string Type, string Name)> table;

        List<(int Id, string Type, string Name)> Table
        {
            get
            {
                if (table != null) return table;
                var list = new List<(int, string, string)>();
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    var designer = assembly.GetCustomAttribute<Android.Runtime.ResourceDesignerAttribute>();
                    var resource = designer == null ? null : assembly.GetType(designer.FullName);
                    if (resource == null) continue;
                    foreach (var nested in resource.GetNestedTypes())
                    {
                        var type = nested.Name == "Attribute" ? "attr" : char.ToLowerInvariant(nested.Name[0]) + nested.Name.Substring(1);
                        foreach (var f in nested.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                            list.Add(((int)f.GetValue(null), type, f.Name));
                    }
                }
                return table = list;
            }
        }

        /// <summary>The id of a resource by its name and type, 0 when there is none.</summary>
        public int GetIdentifier(string name, string defType, string defPackage)
        {
            if (defPackage != null && defPackage != Manifest.Package) return 0;
            var key = name.Replace('.', '_');
            // A full "package:type/entry" name is not parsed here, though Android accepts one with
            // defType and defPackage left null.
            return Table.FirstOrDefault(r => r.Type == defType && string.Equals(r.Name, key, StringComparison.OrdinalIgnoreCase)).Id;
        }

        /// <summary>The file of a resource in the output's res folder, null when there is none.</summary>
        internal string FileOf(int id)
        {
            var entry = Table.FirstOrDefault(r => r.Id == id);
            var res = Path.Combine(AppContext.BaseDirectory, "res");
            if (entry.Name == null || !Directory.Exists(res)) return null;
            return Directory.GetDirectories(res, entry.Type + "*")
                .SelectMany(d => Directory.GetFiles(d))
                .FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), entry.Name, StringComparison.OrdinalIgnoreCase));
        }
    }
}
