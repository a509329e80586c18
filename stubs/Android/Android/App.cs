// Stand-in for Android.App (Mono.Android): the activity with its lifecycle (driven by Instrumentation, as Android's
// ActivityThread does), the application context, dialogs, and the attributes that describe an activity in the manifest.
using System;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Stubs.Phone;

namespace Android.App
{
    public class Application : Context
    {
        static readonly Application app = new Application();

        /// <summary>The application's context.</summary>
        public static Context Context => app;
    }

    public class Activity : Context
    {
        public Activity()
        {
            Intent = new Intent(Intent.ActionMain);
            // Xamarin.Android's runtime points HOME at the app's own folder when the app starts, so that the Personal
            // folder is the app's private storage; .NET on Linux takes Personal as HOME/Documents when that exists.
            System.Environment.SetEnvironmentVariable("HOME", Phone.DeviceFolder);
            System.IO.Directory.CreateDirectory(System.IO.Path.Combine(Phone.DeviceFolder, "Documents"));
        }

        /// <summary>The intent that started the activity.</summary>
        public Intent Intent { get; set; }

        public Android.Views.Window Window { get; } = new Android.Views.Window();

        /// <summary>The theme set last (a Resource.Style id).</summary>
        public int ThemeResId { get; private set; }

        public bool IsFinishing { get; private set; }

        public void SetTheme(int resid)
        {
            ThemeResId = resid;
        }

        public void Finish()
        {
            IsFinishing = true;
            Phone.Log("app closed");
        }

        protected internal virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected internal virtual void OnStart()
        {
        }

        protected internal virtual void OnRestart()
        {
        }

        protected internal virtual void OnResume()
        {
        }

        protected internal virtual void OnPause()
        {
        }

        protected internal virtual void OnStop()
        {
        }

        protected internal virtual void OnNewIntent(Intent intent)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }

        /// <summary>The back key: by default the activity finishes.</summary>
        public virtual void OnBackPressed()
        {
            Finish();
        }
    }

    /// <summary>Runs an activity's lifecycle callbacks, as Android does for the activity on screen.</summary>
    public class Instrumentation : Java.Lang.Object
    {
        public void CallActivityOnCreate(Activity activity, Bundle icicle) => activity.OnCreate(icicle);

        public void CallActivityOnStart(Activity activity) => activity.OnStart();

        public void CallActivityOnRestart(Activity activity) => activity.OnRestart();

        public void CallActivityOnResume(Activity activity) => activity.OnResume();

        public void CallActivityOnPause(Activity activity) => activity.OnPause();

        public void CallActivityOnStop(Activity activity) => activity.OnStop();
    }

    /// <summary>A dialog; showing it puts it on the phone's screen.</summary>
    public class Dialog : Java.Lang.Object
    {
        internal string Title { get; set; }
        internal string Message { get; set; }

        public void Show()
        {
            var dialog = new Stubs.Phone.Dialog { Title = Title, Message = Message };
            dialog.Buttons.Add("OK");
            _ = Phone.ShowDialog(dialog);
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string RoundIcon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
        public string[] Categories { get; set; }
    }
}
