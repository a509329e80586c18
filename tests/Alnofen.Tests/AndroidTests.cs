using System;
using System.IO;
using System.Linq;
using Alnofen.Droid;
using Alnofen.Droid.Database;
using Alnofen.Droid.DeviceInfo;
using Alnofen.Helper;
using Alnofen.Services;
using Android.Gms.Extensions;
using CrossApp.Droid.DeviceInfo;
using Firebase.Installations;
using Stubs.Phone;
using Xamarin.Forms;
using Xunit;

namespace Alnofen.Tests
{
    public class AndroidTests
    {
        static string Step(string screen, string command) => screen.Substring(screen.IndexOf("> " + command)).Split("\n> ")[0];

        /// <summary>A fresh device folder, the activity that the Android head's services reach, and Forms.Init as
        /// MainActivity calls it (it registers the head's services).</summary>
        static void FreshDevice()
        {
            var folder = Directory.CreateTempSubdirectory("alnofen-android-").FullName;
            Environment.SetEnvironmentVariable("ALNOFEN_DEVICE_DIR", Path.Combine(folder, "device"));
            Environment.SetEnvironmentVariable("ALNOFEN_SERVER_FILE", Path.Combine(folder, "server.json"));
            File.WriteAllText(Path.Combine(folder, "server.json"), "{}");
            Phone.BecomeMainThread();
            MainActivity.MyMainActivity = new MainActivity();
            Forms.Init(MainActivity.MyMainActivity, null);
            Phone.TakeLog();
        }

        [Fact]
        public void EachPagesBannerLoadsAndMoreShowsTheNativeAd()
        {
            var screen = new HostRun().Run("answer Keep Ads", "tab Search", "tab Inspiration", "tab More", "tab Alnofen", "tab More");

            Assert.Equal(2, screen.Substring(0, screen.IndexOf("> answer")).Split("device: banner ad loaded").Length - 1);
            Assert.Contains("device: banner ad loaded", Step(screen, "tab Search"));
            Assert.Contains("device: banner ad loaded", Step(screen, "tab Inspiration"));
            Assert.Contains("device: native ad shown", Step(screen, "tab More"));
            Assert.DoesNotContain("device: banner ad loaded", screen.Substring(screen.IndexOf("> tab More")));
            Assert.Equal(2, screen.Split("device: native ad shown").Length - 1);
        }

        [Fact]
        public void AShownBannerTakesTheAdaptiveHeightAndAnEmptyUnitLoadsNothing()
        {
            FreshDevice();
            var banner = new Alnofen.Controls.AdBanner { AdUnitId = Common.SearchUnitID };
            var empty = new Alnofen.Controls.AdBanner();

            new ContentPage { Content = new StackLayout { Children = { banner, empty } } }.SendAppearing();
            Phone.RunPending();

            Assert.InRange(banner.HeightRequest, 50, 90);
            Assert.Equal(0, empty.HeightRequest);
            Assert.Equal(new[] { "banner ad loaded" }, Phone.TakeLog());
        }

        [Fact]
        public void TheInterstitialLoadsShowsOnceAndLoadsTheNextOne()
        {
            FreshDevice();
            var ads = DependencyService.Get<IAdInterstitial>();

            ads.Load(Common.InterstitialUnitID);
            Phone.RunPending();
            Assert.True(ads.IsLoaded());
            Phone.TakeLog();
            var shown = ads.ShowAd();
            Assert.True(shown.IsCompleted);
            Assert.Equal(new[] { "full-screen ad shown" }, Phone.TakeLog());
            Phone.RunPending();
            Assert.True(ads.IsLoaded());
        }

        [Fact]
        public void AnalyticsReachTheAndroidHeadWithoutError()
        {
            FreshDevice();

            Assert.IsType<CustomAnalyticsDroid>(DependencyService.Get<CustomAnalytics>());
            MyAnalytics.TrackEvent("Hymn Opened");
            MyAnalytics.TrackCrashLog("a log line");
            MyAnalytics.TrackScreen("More View");
            MyAnalytics.TrackCrash(new InvalidOperationException("test"));
            DependencyService.Get<CustomAnalytics>().TrackEvent("Search", "term", 3);
        }

        [Fact]
        public void TheDeviceIdIsKeptPerDeviceAndTheStoreAndBatterySettingsOpen()
        {
            FreshDevice();
            var device = DependencyService.Get<IDeviceInfo>();

            var id = device.GetDeviceId().Result;
            Assert.Equal(id, device.GetDeviceId().Result);
            Assert.Equal(id, File.ReadAllText(Path.Combine(Phone.DeviceFolder, "installation-id")));
            FreshDevice();
            Assert.NotEqual(id, device.GetDeviceId().Result);

            device.RateInStore();
            Assert.True(device.RequestConsentDenied().Result);
            Assert.False(device.IsBatteryOptimizationIgnored());
            device.LoadBatteryOptimizationWindow();
            var log = Phone.TakeLog();
            Assert.StartsWith("opened: android.intent.action.VIEW market://details?id=", log[0]);
            Assert.Contains("android.settings.IGNORE_BATTERY_OPTIMIZATION_SETTINGS", log[1]);
        }

        [Fact]
        public void StorageWorksOnTheDeviceFolderAndDeletesOnlyTempFiles()
        {
            FreshDevice();
            var storage = DependencyService.Get<IStorage>();

            var temp = storage.PrivateInternalFilePath("AlnofenSelraDexTemp1200001.png");
            Assert.Equal(Path.Combine(Phone.DeviceFolder, "Documents", "AlnofenSelraDexTemp1200001.png"), temp);
            var kept = storage.PrivateInternalFilePath("notes.txt");
            File.WriteAllText(kept, "keep");
            using (var bitmap = storage.GetResource("AlnofenArtboard1"))
            using (var file = File.Create(temp))
                bitmap.Encode(file, SkiaSharp.SKEncodedImageFormat.Png, 100);

            storage.SaveFileGallery(temp, "Art");
            storage.DeleteAllFilesInTemp();

            Assert.False(File.Exists(temp));
            Assert.True(File.Exists(kept));
            var saved = Directory.GetFiles(Path.Combine(Phone.DeviceFolder, "Pictures")).Single();
            Assert.Equal(SkiaSharp.SKBitmap.DecodeBounds(saved).Width, storage.GetResource("alnofenartboard1").Width);
            Assert.Equal("saved to gallery: " + Path.GetRelativePath(Phone.DeviceFolder, saved), Phone.TakeLog().Single());
            Assert.Matches("^android\\.resource://[A-Za-z.]+/[1-9][0-9]*$", storage.GetResourcePath("alnofenartboard1"));
        }

        [Fact]
        public void ATweetOpensTheWebComposerWhenTheTwitterAppIsMissing()
        {
            FreshDevice();

            DependencyService.Get<ISocialMediaConnect>().SendTwitterMessage("Hymn 3", "https://example.org/3");

            Assert.Equal("opened: android.intent.action.VIEW https://twitter.com/intent/tweet?text=Hymn%203%0Ahttps%3A%2F%2Fexample.org%2F3",
                Phone.TakeLog().Single());
        }

        [Fact]
        public void PlayServicesArePresentAndTheDeviceIsNoHuawei()
        {
            FreshDevice();

            Assert.True(Utility.IsGooglePlayServicesAvailable(MainActivity.MyMainActivity));
            Assert.False(Utility.isDeviceHuaweiManufacturer());
            Assert.False(Utility.IsHuaweiMobileServicesAvailable(MainActivity.MyMainActivity));
            Assert.Empty(Phone.TakeLog());
        }

        [Fact]
        public void TheCompletionListenerPassesOnTheFinishedTask()
        {
            FreshDevice();
            Android.Gms.Tasks.Task completed = null;
            EventHandler<Android.Gms.Tasks.Task> handler = (s, task) => completed = task;
            CompletionListener<string>.Complete += handler;

            var id = FirebaseInstallations.Instance.GetId();
            new CompletionListener<string>().OnComplete(id);
            CompletionListener<string>.Complete -= handler;

            Assert.Same(id, completed);
            Assert.Equal(File.ReadAllText(Path.Combine(Phone.DeviceFolder, "installation-id")), completed.Result.ToString());
        }
    }
}
