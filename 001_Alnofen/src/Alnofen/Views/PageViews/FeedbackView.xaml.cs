/*
 * Collects one feedback message: the user picks a message type from five checkbox rows, writes a
 * comment, may add contact details, then sends it. The type checkbox handler and the comment text
 * handler both decide whether the send button shows. They share checkBoxcopy, so the button
 * appears only when a type is checked and the comment is non-empty, whichever happens first. The
 * Feedback object is filled as the user types, and app and device details are added just before
 * sending.
 */
using Alnofen.Controls;
using Alnofen.Core.InAppPurchases;
using Alnofen.Core.UserFeedback;
using Alnofen.Helper;
using Alnofen.Models;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Alnofen.Views.PageViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FeedbackView : ContentPage
    {
        /// <summary>
        /// Last checkbox that was checked, or null until one is; the comment handler reads it to
        /// decide on the send button.
        /// </summary>
        CheckBox checkBoxcopy;
        public FeedbackView()
        {
            InitializeComponent();
            this.SetIPhoneSafeArea();
            // Send, contact entry and license panel start hidden; the text and checkbox handlers
            // reveal the first two.
            SendButton.IsVisible = false;
            EntryContactUs.IsVisible = false;
            LicensePanel.IsVisible = false;
        }

        Feedback feedback = new Feedback();
        private void UpdateAds()
        {
            // If ad removal is not purchased, the banner gets its unit id; otherwise it is
            // collapsed to zero height.
            if (false == PurchaseManager.AdRemovalLocalPurchaseIsActive())
            {
                BannerAd.AdUnitId = Common.FeedbackViewUnitID;
            }
            else
            {
                BannerAd.HeightRequest = 0;
            }
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Ads are rechecked on every appearance, not only at construction.
            UpdateAds();
        }



        /// <summary>
        /// With status true, every other type is unchecked and its row hidden, leaving the chosen
        /// row alone; with false, the other rows are shown again.
        /// </summary>
        private void UpdateCheck(CheckBox check,bool status)
        {
            Uncheck(OtherCheck, check,status);
            Uncheck(ImprovementCheck, check, status);
            Uncheck(FeatureRequestCheck, check, status);
            Uncheck(IssueCheck, check, status);
            Uncheck(SuggestionCheck, check, status);
        }

        private void Uncheck(CheckBox toUncheck, CheckBox NotUncheck,bool status)
        {
            if (toUncheck != NotUncheck)
            {
                toUncheck.IsChecked = false;
                ((Grid)toUncheck.Parent).IsVisible = !status;
            }
        }

        private async void BackBtnn_Clicked(object sender, EventArgs e)
        {
            await Shell.Current.Navigation.PopModalAsync();
        }

        private async void RestorePurchaseButton_Clicked(object sender, EventArgs e)
        {
            UserDiologs.ShowLoading("Connecting to the store...");
            await PurchaseManager.RestorePreviousPurchase("adremoval", this);
            UserDiologs.HideLoading();
        }
        private async void HowAppWorksButton_Clicked(object sender, EventArgs e)
        {
        }

        private async void download_Clicked(object sender, EventArgs e)
        {

        }
        private void CheckboxChecked(object sender, CheckedChangedEventArgs e)
        {
            UpdateCheck((CheckBox)sender,e.Value);
            if (e.Value)
            {
                // The type text is read from the Label at index 1 of the checkbox's parent Grid,
                // with the checkbox itself at index 0, as SelectionTapped also assumes.
                feedback.MessageType = ((Label)(((Grid)((CheckBox)sender).Parent).Children[1])).Text;
                checkBoxcopy = (CheckBox)sender;
                // Checking a type shows send only if a comment already exists, e.g. "abc" gives
                // length 3.
                if ((EntryComment.Text != null))
                {
                    if(EntryComment.Text.Length > 0){
                        SendButton.IsVisible = true;
                    }
                }
            }
            else
            {
                if (SendButton.IsVisible)
                {
                    SendButton.IsVisible = false;
                }
            }
        }

        private void SelectionTapped(object sender, EventArgs e)
        {
            var c = ((CheckBox)((Grid)sender).Children[0]);
            // Tapping anywhere on a row toggles its checkbox, which raises the checked-changed
            // event like a direct tap.
            c.IsChecked = !c.IsChecked;
        }

        private void EntryComment_TextChanged(object sender, TextChangedEventArgs e)
        {
            feedback.Message = e.NewTextValue;
            // A non-empty comment reveals the contact entry; send also needs the remembered
            // checkbox to be checked.
            if (EntryComment.Text.Length > 0)
            {
                EntryContactUs.IsVisible = true;
                if (checkBoxcopy != null && checkBoxcopy.IsChecked)
                {
                    SendButton.IsVisible = true;
                }
                else
                {
                    SendButton.IsVisible = false;
                }

            }
            else
            {
                SendButton.IsVisible = false;
                EntryContactUs.IsVisible = false;

            }
            
        }

        private void EntryContactUs_TextChanged(object sender, TextChangedEventArgs e)
        {
            feedback.ContactInfo = e.NewTextValue;
        }
       
        private async void SendButton_Clicked(object sender, EventArgs e)
        {
            Helper.Debug.Print("Just pressed enter");
            try
            {
                feedback.AppName = "Alnofen Tsa Sione";
                feedback.AppVersion =    DeviceUtility.AppVersion;
                // Device text is manufacturer, model and platform separated by single spaces.
                feedback.DeviceInfo = DeviceInfo.Manufacturer + " " + DeviceInfo.Model + " " + DeviceInfo.Platform.ToString();
                // A false result asks for a message and type, while any exception is reported as a
                // connection problem.
                if (await ManageFeedback.SendFeedback(feedback))
                {
                    UserDiologs.ToastNotification("Message Sent Successfully", new TimeSpan(0, 0, 0, 3));
                    // After success the type and both entries are cleared and the contact entry is
                    // hidden again.
                    checkBoxcopy.IsChecked = false;
                    EntryComment.Text = "";
                    EntryContactUs.Text = "";
                    EntryContactUs.IsVisible = false;
                }
                else
                {
                    await UserDiologs.Alert("Message not Sent", " Please specify a message and select at least one message Type", this, "Ok");
                }
            }
            catch
            {
                await UserDiologs.Alert("Message not Sent", "Please check your internet connection and try again", this, "Ok");
            }
                       

        }

    }
}
