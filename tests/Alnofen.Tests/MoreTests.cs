/*
 * Checks the More tab, the purchase prompts and the start dialogs. Most tests run a HostRun script
 * and read the screen, the preferences file or the server file afterwards. The in-process tests
 * call PurchaseManager directly. FreshDevice first points the environment variables at a new
 * temporary folder with an empty server object. Answering then waits for the returned task and
 * answers every dialog it opens through Phone. A test that needs the billing plugin to hold a
 * purchase adds one to the static CrossInAppBilling.TestPurchases list under its lock, and removes
 * it again in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Alnofen.Core.InAppPurchases;
using Newtonsoft.Json.Linq;
using Plugin.InAppBilling;
using Stubs.Phone;
using Xamarin.Forms;
using Xunit;

namespace Alnofen.Tests
{
    public class MoreTests
    {
        /// <summary>
        /// The preferences file is read again on each call, so the values reflect the last finished
        /// Run.
        /// </summary>
        static JObject Preferences(HostRun phone) =>
            JObject.Parse(File.ReadAllText(Path.Combine(phone.DeviceFolder, "preferences.json")));

        /// <summary>A fresh device and server for the in-process tests.</summary>
        static void FreshDevice()
        {
            // Each call makes a new folder, so in-process tests do not see one another's saved
            // state.
            var folder = Directory.CreateTempSubdirectory("alnofen-more-").FullName;
            Environment.SetEnvironmentVariable("ALNOFEN_DEVICE_DIR", Path.Combine(folder, "device"));
            Environment.SetEnvironmentVariable("ALNOFEN_SERVER_FILE", Path.Combine(folder, "server.json"));
            // The server file holds only an empty JSON object, so nothing is preloaded.
            File.WriteAllText(Path.Combine(folder, "server.json"), "{}");
        }

        /// <summary>Runs the task, answering each dialog it opens with the given button.</summary>
        static T Answering<T>(Task<T> task, string button)
        {
            // A deadline of 20 seconds. If the task is still not done by then, task.Result still
            // waits for it to complete.
            var end = DateTime.UtcNow.AddSeconds(20);
            while (!task.IsCompleted && DateTime.UtcNow < end)
            {
                // Any open dialog is answered with the given button before Phone.RunOne(20) is
                // called, so a prompt the task waits on cannot block it.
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

            // Opening the More tab shows a native ad.
            Assert.Contains("device: native ad shown", HostRun.After(screen, "tab More"));
            // Only the prefix of the store link is checked, up to "id=".
            Assert.Contains("device: opened: android.intent.action.VIEW market://details?id=", HostRun.After(screen, "tap StarRating"));
            Assert.Contains("page: (FeedbackView)", HostRun.After(screen, "tap Help and Feedback"));
            Assert.Contains("page: (TipDevelopers)", HostRun.After(screen, "tap Tip Developers"));
            Assert.Contains("page: (SettingsView)", HostRun.After(screen, "tap Settings"));
            Assert.Contains("page: (AboutView)", HostRun.After(screen, "tap About"));
            // n = 0 picks the first "back", which comes from the feedback page and returns to
            // MoreView.
            Assert.Contains("page: (MoreView)", HostRun.After(screen, "back"));
        }

        [Fact]
        public void DarkModeIsKeptAfterARestartAndRemovingAdsIsRefused()
        {
            var phone = new HostRun();
            // Each ad-removal button leads to a failure dialog, which is answered "Ok" before the
            // next tap.
            var screen = phone.Run("answer Keep Ads", "tab More", "tap Settings", "toggle DarkmodeSwitch",
                "tap RemoveAllAdsButton", "answer Ok", "tap RemoveFullAdsButton", "answer Ok", "tap RestoreAllAdsbutton");

            Assert.Contains("[x] switch DarkmodeSwitch", HostRun.After(screen, "toggle DarkmodeSwitch"));
            var refused = HostRun.After(screen, "tap RemoveAllAdsButton");
            Assert.Contains("device: store: purchase of adremoval failed", refused);
            Assert.Contains("dialog: Purchase Unsuccessful", refused);
            Assert.Contains("dialog: Purchase Unsuccessful", HostRun.After(screen, "tap RemoveFullAdsButton"));
            var restored = HostRun.After(screen, "tap RestoreAllAdsbutton");
            // Restore reports both products. Both stored statuses stay "Unknown", so nothing is
            // turned on.
            Assert.Contains("All Ads for", restored);
            Assert.Contains("Full Screen Ads only for", restored);
            Assert.Equal("Unknown", (string)Preferences(phone)["LocalInAppPurchaseStatus"]);
            Assert.Equal("Unknown", (string)Preferences(phone)["LocalInterstitialAdsRemovalPurchase"]);

            // A restart on the same device folder still shows dark mode switched on.
            var again = phone.Run("answer Remind me later.", "tab More", "tap Settings");
            Assert.Contains("[x] switch DarkmodeSwitch", HostRun.After(again, "tap Settings"));
        }

        [Fact]
        public void TippingIsRefusedByTheStoreAndCreditsNothing()
        {
            var phone = new HostRun();
            // Each tip purchase is followed by two "Ok" answers, one for each dialog the failure
            // opens.
            var screen = phone.Run("answer Keep Ads", "tab More", "tap Tip Developers", "tap Buy7Contri", "answer Ok",
                "answer Ok", "tap Coins100Susbcribe", "answer Ok", "answer Ok");

            Assert.Contains("device: store: purchase of 7contributioncoins failed", HostRun.After(screen, "tap Buy7Contri"));
            // n = 0 picks the first "Ok", after which the "Purchasing Failed" dialog is printed.
            // Later, n = 2 picks the third "Ok", which comes from the subscription attempt.
            Assert.Contains("dialog: Purchasing Failed", HostRun.After(screen, "answer Ok"));
            Assert.Contains("device: store: purchase of 100contributionsubscoins failed", HostRun.After(screen, "tap Coins100Susbcribe"));
            Assert.Contains("dialog: Subscription Failed", HostRun.After(screen, "answer Ok", 2));
            Assert.DoesNotContain("Wall of Thanks", screen);
            // UserInfo is JSON stored as a string. The coins stay at 0 and the contribution list
            // stays empty.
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

            // The first SendButton tap comes before any comment is typed. The button is not on the
            // screen yet, so the host reports it as missing.
            Assert.Contains("not on the screen: SendButton", HostRun.After(screen, "tap SendButton"));
            Assert.Contains("device: toast: Message Sent Successfully", HostRun.After(screen, "tap SendButton", 1));
            Assert.Contains("page: (MoreView)", HostRun.After(screen, "back"));
            // The Feedback object must hold exactly one property, because Single throws on none or
            // on more than one. That property's value is the sent record.
            var sent = (JObject)((JObject)JObject.Parse(File.ReadAllText(phone.ServerFile))["Feedback"]).Properties().Single().Value;
            Assert.Equal("Hymn 3 has a typo", (string)sent["Message"]);
            Assert.Equal("Issue", (string)sent["MessageType"]);
            Assert.Equal("me@example.com", (string)sent["ContactInfo"]);
            Assert.False((bool)sent["Solved"]);

            // The server file is overwritten with text that is not JSON, and the same device
            // starts again. Sending now gives "Message not Sent".
            File.WriteAllText(phone.ServerFile, "unreachable");
            screen = phone.Run("answer Remind me later.", "tab More", "tap Help and Feedback", "tap Issue",
                "type EntryComment Hymn 4 is missing", "tap SendButton");
            Assert.Contains("dialog: Message not Sent", HostRun.After(screen, "tap SendButton"));
        }

        [Fact]
        public void AThankYouForATipCanBeCancelledAtEitherPrompt()
        {
            // RunHereOwning runs the host in this process while TestPurchases holds a purchase of
            // 7contributioncoins, so that tip succeeds. "yes" leads to the support-message prompt,
            // and "Cancel" ends it.
            var screen = new HostRun().RunHereOwning("7contributioncoins", "answer Keep Ads", "tab More", "tap Tip Developers",
                "tap Buy7Contri", "answer yes", "answer Cancel");
            Assert.Contains("dialog: Your Message of support", HostRun.After(screen, "answer yes"));
            // After Cancel, no further dialog is printed.
            Assert.DoesNotContain("dialog:", HostRun.After(screen, "answer Cancel"));
        }

        [Fact]
        public void AboutSharesTheAppAndOpensEachLink()
        {
            // Each About row is tapped in turn, and for each one the test checks only that the
            // expected link was shared or opened.
            var screen = new HostRun().Run("answer Keep Ads", "tab More", "tap About", "tap Share Alnofen App",
                "tap Follow us on Facebook", "tap Follow us on Twitter", "tap Follow us on Instragram", "tap Terms of use",
                "tap Privacy policy");

            Assert.Contains("device: shared: https://onelink.to/example-app", HostRun.After(screen, "tap Share Alnofen App"));
            Assert.Contains("device: opened: https://www.facebook.com/", HostRun.After(screen, "tap Follow us on Facebook"));
            Assert.Contains("device: opened: https://twitter.com/", HostRun.After(screen, "tap Follow us on Twitter"));
            Assert.Contains("device: opened: https://www.instagram.com/", HostRun.After(screen, "tap Follow us on Instragram"));
            Assert.Contains("device: opened: https://www.app-site.example/terms-of-use/", HostRun.After(screen, "tap Terms of use"));
            Assert.Contains("device: opened: https://www.app-site.example/privacy/", HostRun.After(screen, "tap Privacy policy"));
        }

        [Fact]
        public void TheRateQuestionsYesOpensTheStoreAndARatedAppIsNotAskedAgain()
        {
            var phone = new HostRun();
            phone.Run("answer Keep Ads");
            // The second start on the same device asks the rate question. After matches "> answer
            // Yes" as a prefix, so it finds "answer Yes, Take me there."
            var screen = phone.Run("answer Yes, Take me there.");

            Assert.Contains("dialog: Would you like to rate the App?", screen);
            Assert.Contains("device: opened: android.intent.action.VIEW market://details?id=", HostRun.After(screen, "answer Yes"));

            // once rated, the fourth start asks about ads only
            phone = new HostRun();
            phone.Run("answer Keep Ads");
            phone.Run("answer I have already rated.");
            // A run with no commands still starts the app and sends only "quit", so it counts as
            // the third start.
            phone.Run();
            screen = phone.Run("answer Keep Ads");
            Assert.DoesNotContain("rate the App", screen);
            Assert.Contains("dialog: Use of Ads", screen);
        }

        [Fact]
        public void AnUnpaidPurchaseLeavesTheLicenceOff()
        {
            // The empty device has no purchase in TestPurchases, so the store cannot supply
            // adremoval.
            FreshDevice();

            Assert.False(Answering(PurchaseManager.MakeAPurchase("adremoval", new ContentPage()), "Ok"));
            Assert.False(PurchaseManager.AdRemovalLocalPurchaseIsActive());
            // Asking whether the product was bought also gives false and leaves the local licence
            // off.
            Assert.False(Answering(PurchaseManager.IsProductPurchased("adremoval"), "Ok"));
            Assert.False(PurchaseManager.AdRemovalLocalPurchaseIsActive());
        }

        /// <summary>
        /// Runs once for each of the six purchase states. Only Purchased and Restored are expected
        /// to buy and turn the licence on.
        /// </summary>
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
            // TestPurchases is static, so every access is made under its lock. The purchase is
            // removed in the finally block, even if an assertion fails.
            lock (CrossInAppBilling.TestPurchases) CrossInAppBilling.TestPurchases.Add(purchase);
            try
            {
                // Both the purchase call's result and the stored interstitial licence follow the
                // state.
                Assert.Equal(active, Answering(PurchaseManager.MakeAPurchase("interstitialadremoval", new ContentPage()), "Ok"));
                Assert.Equal(active, PurchaseManager.InterstitialAdRemovalPurchaseIsActive());
                // Buying the interstitial product never turns on the all-ads licence.
                Assert.False(PurchaseManager.AdRemovalLocalPurchaseIsActive());
            }
            finally
            {
                lock (CrossInAppBilling.TestPurchases) CrossInAppBilling.TestPurchases.Remove(purchase);
            }
        }
    }
}
