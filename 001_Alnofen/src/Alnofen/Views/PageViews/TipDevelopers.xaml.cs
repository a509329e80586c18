/*
 * Lets the user tip the developers by buying one of six one-time coin packs or six monthly coin
 * subscriptions through the Purchase class. On construction it fills the buttons' captions with
 * store prices, and each time it appears it either loads the banner ad or collapses it when the
 * ad-removal purchase is active. Every buy or subscribe handler runs the same sequence: show a
 * loading dialog, await the store, then on success credit UserManager.MainUser, record the
 * PurchaseInfo, save the user and offer the feedback prompts, which fill UserMessage and UserName
 * before they are stored.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Alnofen.Helper;
using Alnofen.Core.UserManagement;
using Alnofen.Models;
using System.Threading.Tasks;
using Alnofen.Core.InAppPurchases;
using Alnofen.Core.InAppPurchases.Products;

namespace Alnofen.Views.PageViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TipDevelopers : ContentPage
    {
        public TipDevelopers()
        {
            // InitializeComponent must run first, because it creates the named controls such as
            // Buy7Contri and BannerAd that the rest of the page writes to.
            InitializeComponent();
            this.SetIPhoneSafeArea();
            // UpdatePrices is async void and is not awaited, so the constructor returns before any
            // price arrives and cannot catch an exception raised inside that method; the captions
            // change later.
            UpdatePrices();
        }

        /// <summary>
        /// Queries the store for each product's price and writes it into the matching button's
        /// caption after a line break, so the price sits on its own line under "Buy for" or
        /// "Subscribe for".
        /// </summary>
        private async void UpdatePrices()
        {
            // With no connection nothing is queried, and the captions keep whatever text the XAML
            // gave them.
            if (DeviceUtility.NetworkIsConnected())
            {
                // The twelve awaits run one after another, not in parallel, so each caption is set
                // as soon as its own price returns and a slow reply delays every caption after it.
                Buy7Contri.Text = $"Buy for \n{await Purchase.GetPurchasePrice("7contributioncoins")}";
                Buy20Contri.Text = $"Buy for \n{await Purchase.GetPurchasePrice("20contributioncoins")}";
                Buy40Contri.Text = $"Buy for \n{await Purchase.GetPurchasePrice("40contributioncoins")}";
                Buy60Contri.Text = $"Buy for \n{await Purchase.GetPurchasePrice("60contributioncoins")}";
                Buy80Contri.Text = $"Buy for \n{await Purchase.GetPurchasePrice("80contributioncoins")}";
                Buy100Contri.Text = $"Buy for \n{ await Purchase.GetPurchasePrice("100contributioncoins")}";
                // Subscription captions use GetSubscriptionPrice with their own product IDs and
                // append "/month" to the returned price text.
                Coins7Subscribe.Text = $"Subscribe for \n{await Purchase.GetSubscriptionPrice("7contributionsubscoins")}/month";
                Coins20Subcribe.Text = $"Subscribe for \n{await Purchase.GetSubscriptionPrice("20contributionsubscoins")}/month";
                Coins40Susbcribe.Text = $"Subscribe for \n{await Purchase.GetSubscriptionPrice("40contributionsubscoins")}/month";
                Coins60Susbcribe.Text = $"Subscribe for \n{await Purchase.GetSubscriptionPrice("60contributionsubscoins")}/month";
                Coins80Susbcribe.Text = $"Subscribe for \n{await Purchase.GetSubscriptionPrice("80contributionsubscoins")}/month";
                Coins100Susbcribe.Text = $"Subscribe for \n{await Purchase.GetSubscriptionPrice("100contributionsubscoins")}/month";
            }          
        }

        /// <summary>
        /// Chooses between showing and collapsing the banner based on the locally stored ad-removal
        /// purchase.
        /// </summary>
        void UpdateAds()
        {
            if (!PurchaseManager.AdRemovalLocalPurchaseIsActive())
            {
                // Gives the banner this page's ad unit ID from Common; its height stays as the
                // XAML set it.
                BannerAd.AdUnitId = Common.TipDevelopersViewUnitID;
            }
            else
            {
                // A height request of 0 collapses the banner so it takes no space on the page.
                BannerAd.HeightRequest = 0;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance rather than once in the constructor, so an ad-removal
            // purchase made elsewhere takes effect the next time this page is shown.
            UpdateAds();
        }

        /// <summary>
        /// Prompts for the name shown on the Wall of Thanks and leaves the answer in UserName,
        /// which ManageFeedback reads after the await.
        /// </summary>
        async Task RequestUserName()
        {
            string name = await DisplayPromptAsync("Your Username", "Provide us with your Name which will be posted on the Wall of Thanks", "OK", "Cancel", "Enter username here...");

            // DisplayPromptAsync gives null when the user taps Cancel and an empty string when OK
            // is tapped with no text; only the empty case is rejected, so a whitespace-only name
            // passes.
            if (name != null && (name == "" || name.Length < 1))
            {
                UserDiologs.ToastNotification("Username Invalid, please provide a valid username", new System.TimeSpan(0, 0, 0, 2));
                // The prompt repeats by recursion until the user enters text or cancels; the
                // innermost call sets UserName, and this outer call returns without touching it.
                await RequestUserName();

            }
            else
            {
                // Stores null on Cancel, which ManageFeedback treats as the user backing out.
                UserName = name;
            }
        }

        /// <summary>
        /// Same pattern as RequestUserName, but for the support message kept in UserMessage.
        /// </summary>
        async Task RequestMessage()
        {
            string message = await DisplayPromptAsync("Your Message of support", "Please write your message of support", "OK", "Cancel", "Write your message here...");

            if (message != null && (message == "" || message.Length < 1))
            {


                UserDiologs.ToastNotification("Message invalid, please write something", new System.TimeSpan(0, 0, 0, 2));
                // As with the name, only the final non-empty or cancelled answer reaches
                // UserMessage.
                await RequestMessage();

            }
            else
            {
                UserMessage = message;
            }
        }
        /// <summary>
        /// Collects the message first and the name second, then saves both on the main user;
        /// cancelling either prompt returns early, so nothing is changed or saved.
        /// </summary>
        async Task ManageFeedback()
        {
            await RequestMessage();
            // The field starts as an empty string and every path through RequestMessage assigns
            // it, so this check is true only when the user just cancelled.
            if (UserMessage == null) return;
            await RequestUserName();
            if (UserName == null) return;
            Debug.Print(UserMessage);
            Debug.Print(UserName);
            // Both values are written before UpdateLocalMainUser so they are saved together in one
            // call.
            UserManager.MainUser.Username = UserName;
            UserManager.MainUser.UserMessage = UserMessage;
            UserManager.UpdateLocalMainUser();
            // Clears the amount of the purchase that led here; the calling handler also resets it
            // after AknowledgePurchase returns.
            CurrentContributionValue = 0;
            UserDiologs.ToastNotification("Message Successfully Posted. Thank You.", new System.TimeSpan(0, 0, 0, 2));
        }

        async void BackBtnn_Clicked(object sender, System.EventArgs e)
        {
            // Closes the page by popping the modal stack, so the page has to be shown modally for
            // this to return to the previous screen.
            await Shell.Current.Navigation.PopModalAsync();
        }
        /// <summary>
        /// Holds the coin amount of the purchase being processed: each handler sets it on success,
        /// uses it to credit the user and fill the PurchaseInfo, and resets it to 0 at the end.
        /// </summary>
        long CurrentContributionValue = 0;


        /// <summary>
        /// Thanks the user and runs ManageFeedback only if they answer "yes"; DisplayAlert returns
        /// true for the accept button.
        /// </summary>
        async Task AknowledgePurchase()
        {
            string ok = "yes";
            string cancel = "no";


            if (await DisplayAlert("Your purchase was successful", $"Thank You for buying us Coffee. If you are interested, please provide a your name and message of support which will be posted on our 'Wall of Thanks', are you interested?", ok, cancel))
            {
                await ManageFeedback();

            }
        }

        async void Buy7contriCoins_Tapped(object sender, System.EventArgs e)
        {
            // The loading dialog covers the store round trip and is hidden before either the
            // success or the failure dialog appears.
            UserDiologs.ShowLoading("Connecting to store...");
            MyAnalytics.TrackEvent("Buying 10 Contricoins");
            // The returned PurchaseInfo carries PurchaseStatus for the branch below and
            // ErrorMessage for the failure alert.
            PurchaseInfo info = await Purchase.ContriCoinsSeven(this);
            UserDiologs.HideLoading();
            if (info.PurchaseStatus)
            {
                // This handler credits 10 coins: a balance of 5 becomes 15, and the PurchaseInfo
                // added to ContributionInfo records 10 as its Contributions.
                CurrentContributionValue = 10;
                UserManager.MainUser.ContriCoin += CurrentContributionValue;
                info.Contributions = CurrentContributionValue;
                UserManager.MainUser.ContributionInfo.Add(info);
                // The user is saved before the thank-you dialog, so the coins and the purchase
                // record are kept whether or not the user leaves a message.
                UserManager.UpdateLocalMainUser();
                await AknowledgePurchase();
                MyAnalytics.TrackEvent("10 Contricoins bought");
                CurrentContributionValue = 0;
            }
            else
            {
                // Nothing is credited on failure; the store's error text is shown unchanged.
                await DisplayAlert("Purchasing Failed", info.ErrorMessage, "Ok");
            }
        }

        async void Buy20contriCoins_Tapped(object sender, System.EventArgs e)
        {
            UserDiologs.ShowLoading("Connecting to store...");
            MyAnalytics.TrackEvent("Buying 20 Contricoins");
            PurchaseInfo info = await Purchase.ContriCoinsTwenty(this);
            UserDiologs.HideLoading();
            if (info.PurchaseStatus)
            {
                // Same sequence as the other buy handlers, crediting 20 coins.
                CurrentContributionValue = 20;
                UserManager.MainUser.ContriCoin += CurrentContributionValue;
                info.Contributions = CurrentContributionValue;
                UserManager.MainUser.ContributionInfo.Add(info);
                UserManager.UpdateLocalMainUser();
                await AknowledgePurchase();
                MyAnalytics.TrackEvent("20 Contricoins bought");
                CurrentContributionValue = 0;
            }
            else
            {
                await DisplayAlert("Purchasing Failed", info.ErrorMessage, "Ok");
            }
        }
        async void Buy40contriCoins_Tapped(object sender, System.EventArgs e)
        {
            UserDiologs.ShowLoading("Connecting to store...");
            MyAnalytics.TrackEvent("Buying 40 Contricoins");
            PurchaseInfo info = await Purchase.contriCoinsFourty(this);
            UserDiologs.HideLoading();
            if (info.PurchaseStatus)
            {
                // Credits 40 coins through the same sequence.
                CurrentContributionValue = 40;
                UserManager.MainUser.ContriCoin += CurrentContributionValue;
                info.Contributions = CurrentContributionValue;
                UserManager.MainUser.ContributionInfo.Add(info);
                UserManager.UpdateLocalMainUser();
                await AknowledgePurchase();
                MyAnalytics.TrackEvent("40 Contricoins bought");
                CurrentContributionValue = 0;
            }
            else
            {
                await DisplayAlert("Purchasing Failed", info.ErrorMessage, "Ok");
            }
        }

        async void Buy60contriCoins_Tapped(object sender, System.EventArgs e)
        {
            UserDiologs.ShowLoading("Connecting to store...");
            MyAnalytics.TrackEvent("Buying 60 Contricoins");
            PurchaseInfo info = await Purchase.ContriCoinsSixty(this);
            UserDiologs.HideLoading();
            if (info.PurchaseStatus)
            {
                // Credits 60 coins through the same sequence.
                CurrentContributionValue = 60;
                UserManager.MainUser.ContriCoin += CurrentContributionValue;
                info.Contributions = CurrentContributionValue;
                UserManager.MainUser.ContributionInfo.Add(info);
                UserManager.UpdateLocalMainUser();
                await AknowledgePurchase();
                MyAnalytics.TrackEvent("60 Contricoins bought");
                CurrentContributionValue = 0;
            }
            else
            {
                await DisplayAlert("Purchasing Failed", info.ErrorMessage, "Ok");
            }
        }

        async void Buy80contriCoins_Tapped(object sender, System.EventArgs e)
        {
            UserDiologs.ShowLoading("Connecting to store...");
            MyAnalytics.TrackEvent("Buying 80 Contricoins");
            PurchaseInfo info = await Purchase.ContriCoinsEighty(this);
            UserDiologs.HideLoading();
            if (info.PurchaseStatus)
            {
                CurrentContributionValue = 80;
                UserManager.MainUser.ContriCoin += CurrentContributionValue;
                // Contributions is added to rather than assigned here, so the recorded value is 80
                // plus whatever the returned PurchaseInfo already held; starting from 0 it records
                // 80.
                info.Contributions += CurrentContributionValue;
                UserManager.MainUser.ContributionInfo.Add(info);
                UserManager.UpdateLocalMainUser();
                await AknowledgePurchase();
                MyAnalytics.TrackEvent("80 Contricoins bought");
                CurrentContributionValue = 0;
            }
            else
            {
                await DisplayAlert("Purchasing Failed", info.ErrorMessage, "Ok");
            }
        }
        async void Buy100contriCoins_Tapped(object sender, System.EventArgs e)
        {
            UserDiologs.ShowLoading("Connecting to store...");
            MyAnalytics.TrackEvent("Buying 100 Contricoins");
            PurchaseInfo info = await Purchase.ContriCoinsHundred(this);
            UserDiologs.HideLoading();
            if (info.PurchaseStatus)
            {
                CurrentContributionValue = 100;
                UserManager.MainUser.ContriCoin += CurrentContributionValue;
                // Adds 100 to Contributions the same way, so a returned value of 0 records 100.
                info.Contributions += CurrentContributionValue;
                UserManager.MainUser.ContributionInfo.Add(info);
                UserManager.UpdateLocalMainUser();
                await AknowledgePurchase();
                MyAnalytics.TrackEvent("100 Contricoins bought");
                CurrentContributionValue = 0;
            }
            else
            {
                await DisplayAlert("Purchasing Failed", info.ErrorMessage, "Ok");
            }
        }
        /// <summary>
        /// Follows the buy handlers' sequence but calls a subscribe method and titles the failure
        /// alert "Subscription Failed"; coins are credited once, at the moment this handler
        /// succeeds.
        /// </summary>
        async void Coins7Subscribe_Clicked(object sender, System.EventArgs e)
        {
            UserDiologs.ShowLoading("Connecting to store...");
            MyAnalytics.TrackEvent("susbcription for 10 Contribution coins");
            PurchaseInfo info = await Purchase.SubcribeContriCoinsSeven(this);
            UserDiologs.HideLoading();
            if (info.PurchaseStatus)
            {
                // Credits 10 coins, and Contributions is added to as in the 80 and 100 buy
                // handlers.
                CurrentContributionValue = 10;
                UserManager.MainUser.ContriCoin += CurrentContributionValue;
                info.Contributions += CurrentContributionValue;
                UserManager.MainUser.ContributionInfo.Add(info);
                UserManager.UpdateLocalMainUser();
                await AknowledgePurchase();
                MyAnalytics.TrackEvent("10 Contricoins subscribed");
                CurrentContributionValue = 0;
            }
            else
            {
                await DisplayAlert("Subscription Failed", info.ErrorMessage, "Ok");
            }
        }

        async void Coins20Subcribe_Clicked(object sender, System.EventArgs e)
        {
            UserDiologs.ShowLoading("Connecting to store...");
            MyAnalytics.TrackEvent("susbcription for 20 Contribution coins");
            PurchaseInfo info = await Purchase.SusbcribeContriCoinsTwenty(this);
            UserDiologs.HideLoading();
            if (info.PurchaseStatus)
            {
                // Credits 20 coins for this subscription.
                CurrentContributionValue = 20;
                UserManager.MainUser.ContriCoin += CurrentContributionValue;
                info.Contributions += CurrentContributionValue;
                UserManager.MainUser.ContributionInfo.Add(info);
                UserManager.UpdateLocalMainUser();
                await AknowledgePurchase();
                MyAnalytics.TrackEvent("20 Contricoins subscribed");
                CurrentContributionValue = 0;
            }
            else
            {
                await DisplayAlert("Subscription Failed", info.ErrorMessage, "Ok");
            }

        }

        async void Coins40Susbcribe_Clicked(object sender, System.EventArgs e)
        {
            UserDiologs.ShowLoading("Connecting to store...");
            MyAnalytics.TrackEvent("susbcription for 40 Contribution coins");
            PurchaseInfo info = await Purchase.SusbcribecontriCoinsFourty(this);
            UserDiologs.HideLoading();
            if (info.PurchaseStatus)
            {
                // Credits 40 coins for this subscription.
                CurrentContributionValue = 40;
                UserManager.MainUser.ContriCoin += CurrentContributionValue;
                info.Contributions += CurrentContributionValue;
                UserManager.MainUser.ContributionInfo.Add(info);
                UserManager.UpdateLocalMainUser();
                await AknowledgePurchase();
                MyAnalytics.TrackEvent("40 Contricoins subscribed");
                CurrentContributionValue = 0;
            }
            else
            {
                await DisplayAlert("Subscription Failed", info.ErrorMessage, "Ok");
            }
        }

        async void Coins60Susbcribe_Clicked(object sender, System.EventArgs e)
        {
            UserDiologs.ShowLoading("Connecting to store...");
            MyAnalytics.TrackEvent("susbcription for 60 Contribution coins");
            PurchaseInfo info = await Purchase.SusbcribeContriCoinsSixty(this);
            UserDiologs.HideLoading();
            if (info.PurchaseStatus)
            {
                // Credits 60 coins for this subscription.
                CurrentContributionValue = 60;
                UserManager.MainUser.ContriCoin += CurrentContributionValue;
                info.Contributions += CurrentContributionValue;
                UserManager.MainUser.ContributionInfo.Add(info);
                UserManager.UpdateLocalMainUser();
                await AknowledgePurchase();
                MyAnalytics.TrackEvent("60 Contricoins subscribed");
                CurrentContributionValue = 0;
            }
            else
            {
                await DisplayAlert("Subscription Failed", info.ErrorMessage, "Ok");
            }
        }

        async void Coins80Susbcribe_Clicked(object sender, System.EventArgs e)
        {
            UserDiologs.ShowLoading("Connecting to store...");
            MyAnalytics.TrackEvent("susbcription for 80 Contribution coins");
            PurchaseInfo info = await Purchase.SusbcribeContriCoinsEighty(this);
            UserDiologs.HideLoading();
            if (info.PurchaseStatus)
            {
                // Credits 80 coins for this subscription.
                CurrentContributionValue = 80;
                UserManager.MainUser.ContriCoin += CurrentContributionValue;
                info.Contributions += CurrentContributionValue;
                UserManager.MainUser.ContributionInfo.Add(info);
                UserManager.UpdateLocalMainUser();
                await AknowledgePurchase();
                MyAnalytics.TrackEvent("80 Contricoins subscribed");
                CurrentContributionValue = 0;
            }
            else
            {
                await DisplayAlert("Subscription Failed", info.ErrorMessage, "Ok");
            }
        }

        async void Coins100Susbcribe_Clicked(object sender, System.EventArgs e)
        {
            UserDiologs.ShowLoading("Connecting to store...");
            MyAnalytics.TrackEvent("susbcription for 100 Contribution coins");
            PurchaseInfo info = await Purchase.SusbcribeContriCoinsHundred(this);
            UserDiologs.HideLoading();
            if (info.PurchaseStatus)
            {
                // Credits 100 coins for this subscription.
                CurrentContributionValue = 100;
                UserManager.MainUser.ContriCoin += CurrentContributionValue;
                info.Contributions += CurrentContributionValue;
                UserManager.MainUser.ContributionInfo.Add(info);
                UserManager.UpdateLocalMainUser();
                await AknowledgePurchase();
                MyAnalytics.TrackEvent("100 Contricoins subscribed");
                CurrentContributionValue = 0;
            }
            else
            {
                await DisplayAlert("Subscription Failed", info.ErrorMessage, "Ok");
            }
        }

        /// <summary>
        /// Both start as empty strings and keep their last values between feedback rounds;
        /// ManageFeedback can trust them because each prompt call assigns them before returning.
        /// </summary>
        string UserName = "";
        string UserMessage = "";
    }
}
