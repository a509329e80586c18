// The phone's part of starting Alnofen: Android creates MainActivity and runs its lifecycle (through the Android
// stand-in's Instrumentation, as Android does), then the text screen shows the app and feeds it standard input.
using System;
using Android.App;
using Stubs.Phone;

namespace Alnofen.Host
{
    public static class Program
    {
        public static int Main()
        {
            Phone.BecomeMainThread();
            var android = new Instrumentation();
            Alnofen.Droid.MainActivity activity = null;
            Screen.Sleep = () =>
            {
                android.CallActivityOnPause(activity);
                android.CallActivityOnStop(activity);
            };
            Screen.Resume = () =>
            {
                android.CallActivityOnRestart(activity);
                android.CallActivityOnStart(activity);
                android.CallActivityOnResume(activity);
            };
            Screen.Back = () => activity.OnBackPressed();
            Action launch = () =>
            {
                activity = new Alnofen.Droid.MainActivity();
                android.CallActivityOnCreate(activity, null);
                android.CallActivityOnStart(activity);
                android.CallActivityOnResume(activity);
                Phone.RunPending();
            };
            // A change that the activity does not handle (the phone's language, say): Android stops it and creates
            // MainActivity again in the same process, so what the first one left in memory stays there.
            Screen.Recreate = () =>
            {
                // OnDestroy is never called on the old activity here, though Android destroys it
                // before creating the new one.
                Screen.Sleep();
                launch();
            };
            // What the app writes to the console goes to the phone's log (standard error), not onto its screen.
            var screen = Console.Out;
            Console.SetOut(Console.Error);
            Screen.Run(Console.In, screen, launch);
            return 0;
        }
    }
}
