/*
 * Turns an encoded image description received as a Shell query parameter into a rendered picture
 * and lets the user restyle, caption, save or share it. Setting SerializedSession decodes the text
 * and deserializes it into an ImageModel. That model is kept in CurrentModel and rendered through
 * Images.LoadImage, and the returned file path is shown as the page background. Font buttons and
 * the edit panel re-render from the same model, always passing the output name
 * "TempArtOutputImage.png". Download and share act on the last returned path, and caption changes
 * need ContriCoin of at least 20.
 */
using Alnofen.Core.ImageSnap;
using Alnofen.Core.UserManagement;
using Alnofen.Services;
using Alnofen.Helper;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Alnofen.Models;

namespace Alnofen.Views.PageViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [QueryProperty(nameof(SerializedSession), nameof(SerializedSession))]
    public partial class ImageEditor : ContentPage
    {
        /// <summary>
        /// Holds the decoded JSON text; it stays empty until Shell assigns the query property.
        /// </summary>
        private string _serialSession = "";
        /// <summary>
        /// Stays null until SerializedSession is set; the font handlers do nothing while it is
        /// null.
        /// </summary>
        private ImageModel CurrentModel = null;
        /// <summary>
        /// Path returned by the most recent render, used by the download and share handlers.
        /// </summary>
        private string CurrentImage = null;
        /// <summary>
        /// Remembers the last chosen font so Update and Remove re-render with it instead of
        /// resetting to the default.
        /// </summary>
        private string CurrentFontFamily = null;
        public string SerializedSession
        {
            get => _serialSession;
            set
            {
                // A null query value becomes an empty string before unescaping.
                _serialSession = Uri.UnescapeDataString(value ?? string.Empty);
                // Undoes placeholder substitutions made to the text for transport, after URI
                // unescaping, for example "Hi/nthere" becomes "Hi", a newline, then "there".
                _serialSession = _serialSession.Replace("myquestionmark", "?");
                _serialSession = _serialSession.Replace("/n", "\n");
                _serialSession = _serialSession.Replace("/r", "\r");
                ImageModel item = JsonSerialize.Deserialize<ImageModel>(_serialSession);

                CurrentModel = item;

                // LoadImageModel is async void and is not awaited, so the setter returns before
                // rendering finishes.
                LoadImageModel(item);
            }//end of set
        }

        public ImageEditor()
        {
            InitializeComponent();
            this.SetIPhoneSafeArea();

            // Marks Button1 as selected at start, matching the "times new roman" default that
            // LoadImageModel uses.
            Button1.Opacity = 1.0;
            Button2.Opacity = 0.2;
            Button3.Opacity = 0.2;
            Button4.Opacity = 0.2;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The edit panel is hidden again each time the page appears.
            EditPanel.IsVisible = false;
        }
        private async void Backbutton_Clicked(object sender, EventArgs e)
        {
            // The page is closed by popping the modal stack.
            await Shell.Current.Navigation.PopModalAsync();
        }

        private async void LoadImageModel(ImageModel item)
        {
            Images images = new Images();
            // First render uses the default font and the shorter LoadImage overload, which takes
            // no slogan, title or handle.
            CurrentFontFamily = "times new roman";
            string filePath = await images.LoadImage(item.BackgroundImage, item.Paragraph, item.LogoImage, item.ColorHex,
                                                     CurrentFontFamily, "TempArtOutputImage.png", 40f);

            CurrentImage = filePath;
            GridBackgroundImage.Source = CurrentImage;
        }

        /// <summary>
        /// Renders with the longer overload that also takes the slogan flag, title and handle,
        /// showing a loading dialog while it waits.
        /// </summary>
        private async void BuildImage(string fontFamily, bool showSlogan = true, string title = "Alnofen Tsa Sione - SelraDex",
                                      string handle = "@SelraDex")
        {
            UserDiologs.ShowLoading("Loading...");
            Images images = new Images();
            CurrentFontFamily = fontFamily;

            string filePath = await images.LoadImage(CurrentModel.BackgroundImage, CurrentModel.Paragraph, CurrentModel.LogoImage, CurrentModel.ColorHex,
                                                     showSlogan, title, handle, CurrentFontFamily, "TempArtOutputImage.png", 40f);

            CurrentImage = filePath;
            GridBackgroundImage.Source = CurrentImage;
            UserDiologs.HideLoading();
        }

        /// <summary>
        /// Each of the four font handlers highlights its own button by opacity and re-renders with
        /// one family: Button1 "times new roman", Button2 "cursive", Button3 "monospace", Button4
        /// "casual". They call the shorter overload rather than BuildImage, so a title and handle
        /// chosen in the edit panel are not passed.
        /// </summary>
        private async void ButtonHelvetic_Clicked(object sender, EventArgs e)
        {
            if (CurrentModel != null)
            {
                Button1.Opacity = 1.0;
                Button2.Opacity = 0.2;
                Button3.Opacity = 0.2;
                Button4.Opacity = 0.2;
                UserDiologs.ShowLoading("Loading...");
                Images images = new Images();
                CurrentFontFamily = "times new roman";
                string filePath = await images.LoadImage(CurrentModel.BackgroundImage, CurrentModel.Paragraph, CurrentModel.LogoImage, CurrentModel.ColorHex,
                                                         CurrentFontFamily, "TempArtOutputImage.png", 40f);

                CurrentImage = filePath;
                GridBackgroundImage.Source = CurrentImage;
                UserDiologs.HideLoading();
            }
        }

        private async void ButtonAmatic_Clicked(object sender, EventArgs e)
        {
            if (CurrentModel != null)
            {
                Button1.Opacity = 0.2;
                Button2.Opacity = 1.0;
                Button3.Opacity = 0.2;
                Button4.Opacity = 0.2;
                UserDiologs.ShowLoading("Loading...");
                Images images = new Images();
                CurrentFontFamily = "cursive";
                string filePath = await images.LoadImage(CurrentModel.BackgroundImage, CurrentModel.Paragraph, CurrentModel.LogoImage, CurrentModel.ColorHex,
                                                         CurrentFontFamily, "TempArtOutputImage.png", 40f);

                CurrentImage = filePath;
                GridBackgroundImage.Source = CurrentImage;
                UserDiologs.HideLoading();
            }
        }

        private async void ButtonRamaraja_Clicked(object sender, EventArgs e)
        {
            if (CurrentModel != null)
            {
                Button1.Opacity = 0.2;
                Button2.Opacity = 0.2;
                Button3.Opacity = 1.0;
                Button4.Opacity = 0.2;
                UserDiologs.ShowLoading("Loading...");
                Images images = new Images();
                CurrentFontFamily = "monospace";
                string filePath = await images.LoadImage(CurrentModel.BackgroundImage, CurrentModel.Paragraph, CurrentModel.LogoImage, CurrentModel.ColorHex,
                                                         CurrentFontFamily, "TempArtOutputImage.png", 40f);

                CurrentImage = filePath;
                GridBackgroundImage.Source = CurrentImage;
                UserDiologs.HideLoading();
            }
        }

        private async void ButtonNotoSerif_Clicked(object sender, EventArgs e)
        {
            if (CurrentModel != null)
            {
                Button1.Opacity = 0.2;
                Button2.Opacity = 0.2;
                Button3.Opacity = 0.2;
                Button4.Opacity = 1.0;
                UserDiologs.ShowLoading("Loading...");
                Images images = new Images();
                CurrentFontFamily = "casual";
                string filePath = await images.LoadImage(CurrentModel.BackgroundImage, CurrentModel.Paragraph, CurrentModel.LogoImage, CurrentModel.ColorHex,
                                                         CurrentFontFamily, "TempArtOutputImage.png", 40f);

                CurrentImage = filePath;
                GridBackgroundImage.Source = CurrentImage;
                UserDiologs.HideLoading();
            }
        }

        private async void DownloadButton_Clicked(object sender, EventArgs e)
        {
            // If permission is missing it is requested once and checked again, and the file is
            // saved only if that second check passes.
            if (await Permissions.IsGranted(Permissions.PermissionType.Storage))
            {
                // Saves the last rendered file, passing the model's Title alongside it.
                DependencyService.Get<IStorage>().SaveFileGallery(CurrentImage, CurrentModel.Title);
                UserDiologs.ToastNotification("Picture saved successfully", TimeSpan.FromSeconds(2));
            }
            else
            {
                await Permissions.RequestPermission(Permissions.PermissionType.Storage, "We need permission to save this file in your gallery", this);
                if (await Permissions.IsGranted(Permissions.PermissionType.Storage))
                {
                    DependencyService.Get<IStorage>().SaveFileGallery(CurrentImage, CurrentModel.Title);
                    UserDiologs.ToastNotification("Picture saved successfully", TimeSpan.FromSeconds(2));
                }
                else
                {
                    UserDiologs.ToastNotification("File not saved. No permission granted", TimeSpan.FromSeconds(4));
                }
            }
        }

        private async void ShareButton_Clicked(object sender, EventArgs e)
        {
            // Shares the file at CurrentImage, with the model's Title in the share text.
            await DeviceUtility.ShareFile(CurrentImage, $"Sharing {CurrentModel.Title}");
        }

        private void EditButton_Clicked(object sender, EventArgs e)
        {
            // Toggles the edit panel's visibility.
            EditPanel.IsVisible = !(EditPanel.IsVisible);
        }

        private async void UpdateButton_Clicked(object sender, EventArgs e)
        {
            string title = "";

            // Text must be longer than one character, so "A" or an empty entry falls back to the
            // default title.
            if (TitleCustomEntry.Text != null && TitleCustomEntry.Text.Length > 1)
            {
                title = TitleCustomEntry.Text;
            }
            else
            {
                title = "Alnofen Tsa Sione - SelraDex";
            }

            string handle = "";
            if (HandleCustomEntry.Text != null && HandleCustomEntry.Text.Length > 1)
            {
                // Adds a leading "@" when it is missing, so "selra" becomes "@selra" while
                // "@selra" is kept unchanged.
                if (HandleCustomEntry.Text[0] != '@')
                {
                    handle = "@" + HandleCustomEntry.Text;
                }
                else
                {
                    handle = HandleCustomEntry.Text;
                }
            }
            else
            {
                handle = "@SelraDex";
            }


            // Custom captions need at least 20 ContriCoin; below that the user is offered
            // navigation to the tipping page.
            if (UserManager.MainUser.ContriCoin >= 20)
            {
                // BuildImage is async void and is not awaited, so the panel is hidden below while
                // the render is still running.
                BuildImage(CurrentFontFamily, true, title, handle);
            }
            else
            {
                bool reply = await DisplayAlert("Cannot Use this feature", "You need to buy or subscribe to at least two coffees to use this feature. Do you want buy now?", "Buy Coffee", "Next Time");
                if (reply)
                {
                    await AppShell.Goto(ShellRoutes.TipDevelopersViewlink);
                }
                else
                {
                    EditPanel.IsVisible = false;
                }
            }

            // Hides the panel whichever branch ran, including after the alert or navigation.
            EditPanel.IsVisible = false;
        }

        private async void RemoveAllButton_Clicked(object sender, EventArgs e)
        {
            //Remove Titles
            if (UserManager.MainUser.ContriCoin >= 20)
            {
                // Passing false for showSlogan renders without the caption, while the default
                // title and handle are supplied only to fill the parameters.
                BuildImage(CurrentFontFamily, false, "Alnofen Tsa Sione - SelraDex", "@SelraDex");
                EditPanel.IsVisible = false;
            }
            else
            {
                // Declining the offer just closes the panel, and accepting navigates without
                // rendering anything.
                bool reply = await DisplayAlert("Cannot Use this feature", "You need to buy or subscribe us at least two coffees to use this feature. Do you want buy now?", "Buy Coffee", "Next Time");
                if (reply)
                {
                    await AppShell.Goto(ShellRoutes.TipDevelopersViewlink);
                }
                else
                {
                    EditPanel.IsVisible = false;
                }
            }
        }
    }
}
