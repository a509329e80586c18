/*
 * Checks the Android head: where banner and native ads load, the storage service's file handling,
 * and the Firebase completion listener. The two ad tests drive the whole app through HostRun
 * command scripts and read the screen transcript it returns. The other two build a device
 * themselves with FreshDevice, which must run before DependencyService.Get or
 * FirebaseInstallations is used, because Forms.Init is what registers the head's services.
 */
using System;
using System.IO;
using System.Linq;
using Alnofen.Droid;
using Alnofen.Droid.Database;
using Alnofen.Services;
using Firebase.Installations;
using Stubs.Phone;
using Xamarin.Forms;
using Xunit;

namespace Alnofen.Tests
{
    public class AndroidTests
    {
        /// <summary>A fresh device folder, the activity that the Android head's services reach, and Forms.Init as
        /// MainActivity calls it (it registers the head's services).</summary>
        static void FreshDevice()
        {
            // Every test gets its own temporary folder, so files left by earlier tests never leak
            // in; the server file holds only an empty JSON object.
            var folder = Directory.CreateTempSubdirectory("alnofen-android-").FullName;
            Environment.SetEnvironmentVariable("ALNOFEN_DEVICE_DIR", Path.Combine(folder, "device"));
            Environment.SetEnvironmentVariable("ALNOFEN_SERVER_FILE", Path.Combine(folder, "server.json"));
            File.WriteAllText(Path.Combine(folder, "server.json"), "{}");
            // The main thread is claimed before Forms.Init so the services it registers belong to
            // this thread.
            Phone.BecomeMainThread();
            MainActivity.MyMainActivity = new MainActivity();
            Forms.Init(MainActivity.MyMainActivity, null);
            // Drains whatever setup logged, so the later TakeLog().Single() sees only the gallery
            // save.
            Phone.TakeLog();
        }

        [Fact]
        public void EachPagesBannerLoadsAndMoreShowsTheNativeAd()
        {
            var screen = new HostRun().Run("answer Keep Ads", "tab Search", "tab Inspiration", "tab More", "tab Alnofen", "tab More");

            // Splitting on a marker yields one more piece than it has occurrences, so Length - 1
            // counts them: two banners load before the ads question is answered.
            Assert.Equal(2, screen.Substring(0, screen.IndexOf("> answer")).Split("device: banner ad loaded").Length - 1);
            Assert.Contains("device: banner ad loaded", HostRun.After(screen, "tab Search"));
            Assert.Contains("device: banner ad loaded", HostRun.After(screen, "tab Inspiration"));
            Assert.Contains("device: native ad shown", HostRun.After(screen, "tab More"));
            // IndexOf finds the first visit to More, so this also covers the later return to the
            // Alnofen tab: no banner loads again from then on.
            Assert.DoesNotContain("device: banner ad loaded", screen.Substring(screen.IndexOf("> tab More")));
            // One native ad for each of the two visits to More.
            Assert.Equal(2, screen.Split("device: native ad shown").Length - 1);
        }

        [Fact]
        public void NoBannerLoadsAtAResumeOnceAdsAreRemoved()
        {
            var screen = new HostRun().RunHereOwning("adremoval", "answer Keep Ads", "tab More", "tap Settings", "tap RemoveAllAdsButton",
                "answer Ok", "sleep", "resume");
            // The purchase must succeed first, or the resume check below would prove nothing.
            Assert.Contains("dialog: Purchase Success", HostRun.After(screen, "tap RemoveAllAdsButton"));
            Assert.DoesNotContain("banner ad loaded", HostRun.After(screen, "resume"));
        }

        [Fact]
        public void StorageWorksOnTheDeviceFolderAndDeletesOnlyTempFiles()
        {
            FreshDevice();
            var storage = DependencyService.Get<IStorage>();

            // A name in this temp pattern resolves under the device folder's Documents directory.
            var temp = storage.PrivateInternalFilePath("AlnofenSelraDexTemp1200001.png");
            Assert.Equal(Path.Combine(Phone.DeviceFolder, "Documents", "AlnofenSelraDexTemp1200001.png"), temp);
            var kept = storage.PrivateInternalFilePath("notes.txt");
            File.WriteAllText(kept, "keep");
            // Writes a real PNG from a bundled resource, so the gallery save has an image to copy.
            using (var bitmap = storage.GetResource("AlnofenArtboard1"))
            using (var file = File.Create(temp))
                bitmap.Encode(file, SkiaSharp.SKEncodedImageFormat.Png, 100);

            storage.SaveFileGallery(temp, "Art");
            // The gallery save comes first, because the delete removes the temp-named file but
            // must keep notes.txt.
            storage.DeleteAllFilesInTemp();

            Assert.False(File.Exists(temp));
            Assert.True(File.Exists(kept));
            var saved = Directory.GetFiles(Path.Combine(Phone.DeviceFolder, "Pictures")).Single();
            Assert.Equal("Art.png", Path.GetFileName(saved));
            // The lower-case resource name loads a bitmap as wide as the saved picture.
            Assert.Equal(SkiaSharp.SKBitmap.DecodeBounds(saved).Width, storage.GetResource("alnofenartboard1").Width);
            // The log names the saved file by its path relative to the device folder.
            Assert.Equal("saved to gallery: " + Path.GetRelativePath(Phone.DeviceFolder, saved), Phone.TakeLog().Single());
        }

        [Fact]
        public void TheCompletionListenerPassesOnTheFinishedTaskToItsOwnSubscribersOnly()
        {
            FreshDevice();
            Android.Gms.Tasks.Task completed = null, other = null;
            var listener = new CompletionListener<string>();
            listener.Complete += (s, task) => completed = task;
            // A second listener with its own subscriber; its task must stay null.
            new CompletionListener<string>().Complete += (s, task) => other = task;

            var id = FirebaseInstallations.Instance.GetId();
            listener.OnComplete(id);

            Assert.Same(id, completed);
            Assert.Null(other);
            // The task's result is the installation id that was written to the device folder.
            Assert.Equal(File.ReadAllText(Path.Combine(Phone.DeviceFolder, "installation-id")), completed.Result.ToString());
        }
    }
}
