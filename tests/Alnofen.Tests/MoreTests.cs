using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Alnofen.Core.InAppPurchases;
using Alnofen.Core.LocalData;
using Alnofen.Core.UserFeedback;
using Alnofen.Models;
using Alnofen.Themes;
using Alnofen.Views.PageViews;
using Newtonsoft.Json.Linq;
using Plugin.InAppBilling;
using Stubs.Phone;
using Xamarin.Forms;
using Xunit;

namespace Alnofen.Tests
{
    public class MoreTests
    {
        static string After(string screen, string command) => screen.Substring(screen.IndexOf("> " + command));

        static string Step(string screen, string command) => After(screen, command).Split("\n> ")[0];

        static JObject Preferences(HostRun phone) =>
            JObject.Parse(File.ReadAllText(Path.Combine(phone.DeviceFolder, "preferences.json")));

        /// <summary>A fresh device and server for the in-process tests.</summary>
        static void FreshDevice()
        {
            var folder = Directory.CreateTempSubdirectory("alnofen-more-").FullName;
            Environment.SetEnvironmentVariable("ALNOFEN_DEVICE_DIR", Path.Combine(folder, "device"));
            Environment.SetEnvironmentVariable("ALNOFEN_SERVER_FILE", Path.Combine(folder, "server.json"));
            File.WriteAllText(Path.Combine(folder, "server.json"), "{}");
        }

        /// <summary>Runs the task, answering each dialog it opens with the given button.</summary>
        static T Answering<T>(Task<T> task, string button)
        {
            var end = DateTime.UtcNow.AddSeconds(20);
            while (!task.IsCompleted && DateTime.UtcNow < end)
            {
                if (Phone.CurrentDialog != null)
                    Phone.Answer(button);
                Phone.RunOne(20);
            }
            return task.Result;
        }

        [Fact]
        public void MoreRowsOpenTheirPagesAndTheStarsRateTheApp()
        {
            var screen = new HostRun().Run("answer Keep Ads", "tab More", "tap StarRating", "tap Help and Feedback", "back",
                "tap Tip Developers", "back", "tap Settings", "back", "tap About", "back");

            Assert.Contains("device: native ad shown", Step(screen, "tab More"));
            Assert.Contains("device: opened: android.intent.action.VIEW market://details?id=", Step(screen, "tap StarRating"));
            Assert.Contains("page: (FeedbackView)", Step(screen, "tap Help and Feedback"));
            Assert.Contains("page: (TipDevelopers)", Step(screen, "tap Tip Developers"));
            Assert.Contains("page: (SettingsView)", Step(screen, "tap Settings"));
            Assert.Contains("page: (AboutView)", Step(screen, "tap About"));
            Assert.Contains("page: (MoreView)", Step(screen, "back"));
        }

        [Fact]
        public void DarkModeIsKeptAfterARestartAndRemovingAdsIsRefused()
        {
            var phone = new HostRun();
            var screen = phone.Run("answer Keep Ads", "tab More", "tap Settings", "toggle DarkmodeSwitch",
                "tap RemoveAllAdsButton", "answer Ok", "tap RemoveFullAdsButton", "answer Ok", "tap RestoreAllAdsbutton");

            Assert.Contains("[x] switch DarkmodeSwitch", Step(screen, "toggle DarkmodeSwitch"));
            var refused = Step(screen, "tap RemoveAllAdsButton");
            Assert.Contains("device: store: purchase of adremoval failed", refused);
            Assert.Contains("dialog: Purchase Unsuccessful", refused);
            Assert.Contains("dialog: Purchase Unsuccessful", Step(screen, "tap RemoveFullAdsButton"));
            var restored = Step(screen, "tap RestoreAllAdsbutton");
            Assert.Contains("All Ads for", restored);
            Assert.Contains("Full Screen Ads only for", restored);
            Assert.Equal("Unknown", (string)Preferences(phone)["LocalInAppPurchaseStatus"]);
            Assert.Equal("Unknown", (string)Preferences(phone)["LocalInterstitialAdsRemovalPurchase"]);

            var again = phone.Run("answer Remind me later.", "tab More", "tap Settings");
            Assert.Contains("[x] switch DarkmodeSwitch", Step(again, "tap Settings"));
        }

        [Fact]
        public void TippingIsRefusedByTheStoreAndCreditsNothing()
        {
            var phone = new HostRun();
            var screen = phone.Run("answer Keep Ads", "tab More", "tap Tip Developers", "tap Buy7Contri", "answer Ok",
                "answer Ok", "tap Coins100Susbcribe", "answer Ok", "answer Ok");

            Assert.Contains("device: store: purchase of 7contributioncoins failed", Step(screen, "tap Buy7Contri"));
            Assert.Contains("dialog: Purchasing Failed", Step(screen, "answer Ok"));
            Assert.Contains("device: store: purchase of 100contributionsubscoins failed", Step(screen, "tap Coins100Susbcribe"));
            Assert.Contains("dialog: Subscription Failed", After(screen, "tap Coins100Susbcribe"));
            Assert.DoesNotContain("Wall of Thanks", screen);
            var user = JObject.Parse((string)Preferences(phone)["UserInfo"]);
            Assert.Equal(0, (long)user["ContriCoin"]);
            Assert.Empty(user["ContributionInfo"]);
        }

        [Fact]
        public void FeedbackLandsInTheServerAndIsNotSentWithoutAComment()
        {
            var phone = new HostRun();
            var screen = phone.Run("answer Keep Ads", "tab More", "tap Help and Feedback", "tap Issue", "tap SendButton",
                "type EntryComment Hymn 3 has a typo", "type EntryContactUs me@example.com", "tap SendButton", "back");

            Assert.Contains("not on the screen: SendButton", Step(screen, "tap SendButton"));
            Assert.Contains("device: toast: Message Sent Successfully", After(screen, "type EntryContactUs"));
            Assert.Contains("page: (MoreView)", Step(screen, "back"));
            var sent = (JObject)((JObject)JObject.Parse(File.ReadAllText(phone.ServerFile))["Feedback"]).Properties().Single().Value;
            Assert.Equal("Hymn 3 has a typo", (string)sent["Message"]);
            Assert.Equal("Issue", (string)sent["MessageType"]);
            Assert.Equal("me@example.com", (string)sent["ContactInfo"]);
            Assert.False((bool)sent["Solved"]);
        }

        [Fact]
        public void AboutSharesTheAppAndOpensEachLink()
        {
            var screen = new HostRun().Run("answer Keep Ads", "tab More", "tap About", "tap Share Alnofen App",
                "tap Follow us on Facebook", "tap Follow us on Twitter", "tap Follow us on Instragram", "tap Terms of use",
                "tap Privacy policy");

            Assert.Contains("device: shared: https://onelink.to/example-app", Step(screen, "tap Share Alnofen App"));
            Assert.Contains("device: opened: https://www.facebook.com/", Step(screen, "tap Follow us on Facebook"));
            Assert.Contains("device: opened: https://twitter.com/", Step(screen, "tap Follow us on Twitter"));
            Assert.Contains("device: opened: https://www.instagram.com/", Step(screen, "tap Follow us on Instragram"));
            Assert.Contains("device: opened: https://www.app-site.example/terms-of-use/", Step(screen, "tap Terms of use"));
            Assert.Contains("device: opened: https://www.app-site.example/privacy/", Step(screen, "tap Privacy policy"));
        }

        [Fact]
        public void TheRateQuestionsYesOpensTheStore()
        {
            var phone = new HostRun();
            phone.Run("answer Keep Ads");
            var screen = phone.Run("answer Yes, Take me there.");

            Assert.Contains("dialog: Would you like to rate the App?", screen);
            Assert.Contains("device: opened: android.intent.action.VIEW market://details?id=", Step(screen, "answer Yes"));
        }

        [Fact]
        public void RemoveAdsAndHallOfThanksOpenThroughTheirRoutes()
        {
            FreshDevice();
            Phone.BecomeMainThread();
            new App();

            Answering(AppShell.Goto("RemoveAds").ContinueWith(t => true), "Ok");
            var removeAds = Assert.IsType<RemoveAdsView>(Shell.Current.CurrentPage);
            Assert.Equal("Welcome to the Removal of Ads!", ((Label)((StackLayout)removeAds.Content).Children[0]).Text);
            Answering(Shell.Current.Navigation.PopModalAsync().ContinueWith(t => true), "Ok");

            Answering(AppShell.Goto("Hallofthanks").ContinueWith(t => true), "Ok");
            Assert.Equal("Hall of Thanks", Assert.IsType<HallOfFame>(Shell.Current.CurrentPage).Title);
        }

        [Fact]
        public void TheDarkModeSwitchRecoloursThePagesAndIsAppliedAgainAtTheNextStart()
        {
            FreshDevice();
            Phone.BecomeMainThread();
            DependencyService.Register<Alnofen.Droid.DeviceInfo.CustomAnalyticsDroid>();
            new App();
            Answering(AppShell.Goto("Settings").ContinueWith(t => true), "Ok");
            var settings = (SettingsView)Shell.Current.CurrentPage;
            var darkMode = settings.FindByName<Switch>("DarkmodeSwitch");
            var label = ((Grid)darkMode.Parent).Children.OfType<Label>().First();
            var light = label.TextColor;

            darkMode.IsToggled = true;
            Phone.RunPending();

            Assert.Equal(Color.FromHex("#EEEEEE"), label.TextColor);
            Assert.NotEqual(light, label.TextColor);
            Assert.Equal("Dark", AppSettings.CurrentTheme);

            new App();
            Answering(AppShell.Goto("Settings").ContinueWith(t => true), "Ok");
            var again = ((SettingsView)Shell.Current.CurrentPage).FindByName<Switch>("DarkmodeSwitch");
            Assert.NotSame(darkMode, again);
            Assert.Equal(Color.FromHex("#EEEEEE"), ((Grid)again.Parent).Children.OfType<Label>().First().TextColor);
        }

        [Fact]
        public void AFeedbackMessageIsWrittenUnsolvedAndOneWithoutACommentIsRefused()
        {
            FreshDevice();

            Assert.False(ManageFeedback.SendFeedback(new Feedback { MessageType = "Issue", Message = "" }).Result);
            Assert.False(ManageFeedback.SendFeedback(new Feedback { Message = "No type" }).Result);
            Assert.True(ManageFeedback.SendFeedback(new Feedback { MessageType = "Other", Message = "Thanks", Solved = true }).Result);

            var feedback = ((JObject)JObject.Parse(File.ReadAllText(Phone.ServerFile))["Feedback"]).Properties().Single().Value;
            Assert.Equal("Thanks", (string)feedback["Message"]);
            Assert.False((bool)feedback["Solved"]);
        }

        [Fact]
        public void AnUnpaidPurchaseLeavesTheLicenceOff()
        {
            FreshDevice();

            Assert.False(Answering(PurchaseManager.MakeAPurchase("adremoval", new ContentPage()), "Ok"));
            Assert.False(PurchaseManager.AdRemovalLocalPurchaseIsActive());
            Assert.False(Answering(PurchaseManager.IsProductPurchased("adremoval"), "Ok"));
            Assert.False(PurchaseManager.AdRemovalLocalPurchaseIsActive());
        }

        [Theory]
        [InlineData(PurchaseState.Purchased, true)]
        [InlineData(PurchaseState.Restored, true)]
        [InlineData(PurchaseState.Pending, false)]
        [InlineData(PurchaseState.PaymentPending, false)]
        [InlineData(PurchaseState.Failed, false)]
        [InlineData(PurchaseState.Refunded, false)]
        public void OnlyAPurchasedOrRestoredPurchaseTurnsTheLicenceOn(PurchaseState state, bool active)
        {
            FreshDevice();
            var purchase = new InAppBillingPurchase { Id = "1", ProductId = "interstitialadremoval", PurchaseToken = "t", State = state };
            lock (CrossInAppBilling.TestPurchases) CrossInAppBilling.TestPurchases.Add(purchase);
            try
            {
                Assert.Equal(active, Answering(PurchaseManager.MakeAPurchase("interstitialadremoval", new ContentPage()), "Ok"));
                Assert.Equal(active, PurchaseManager.InterstitialAdRemovalPurchaseIsActive());
                Assert.False(PurchaseManager.AdRemovalLocalPurchaseIsActive());
            }
            finally
            {
                lock (CrossInAppBilling.TestPurchases) CrossInAppBilling.TestPurchases.Remove(purchase);
            }
        }
    }
}
