/*
 * Shows the daily hymn as a carousel of images with dot buttons that track the slide, and lets the
 * user share its text or image, save the image to the gallery, or open the hymn itself. The image
 * list, the hymn and the image creation time are static, so every instance of the page reuses
 * them. OnAppearing and the resume handler compare them with ManageDailyHymns to decide whether to
 * rebuild the images. The share and download handlers read CurrentImages at the carousel's
 * Position, so they depend on that list matching what the carousel shows.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Alnofen.Core.LocalData;
using Alnofen.Helper;
using Alnofen.Services;
using Alnofen.Core.InAppPurchases;
using System;
using Alnofen.Models;

namespace Alnofen.Views.PageViews
{
    [QueryProperty(nameof(SerializedSession), nameof(SerializedSession))]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Inspiration : ContentPage
    {
        /// <summary>
        /// value passed on via query properties
        /// </summary>
        public string SerializedSession
        {
            get => _serialSession;
            set
            {
                // Query values arrive URI-escaped, so they are unescaped first; a null value is
                // stored as an empty string.
                _serialSession = Uri.UnescapeDataString(value ?? string.Empty);
                JsonSerialize.Deserialize<SongItem>(_serialSession);
            }
        }

        List<InspirationModel> models = new List<InspirationModel>();
        /// <summary>
        /// Static, so the images built for one instance are reused by later instances without
        /// rebuilding.
        /// </summary>
        static List<InspirationModel> CurrentImages = new List<InspirationModel>();
        static DailyHymn TodaysHymn;
        /// <summary>
        /// Starts at MinValue, but OnAppearing overwrites it with
        /// ManageDailyHymns.ImageCreationTime before comparing dates.
        /// </summary>
        static DateTime CurrentDate = DateTime.MinValue;

        string _serialSession = "";
        public Inspiration()
        {
            InitializeComponent();

            this.SetIPhoneSafeArea();
            // Highlights the first dot before the carousel raises any position change.
            UpdatePosition(0);

            // The handler rebuilds today's images when the event reports false.
            App.AppPauseStateChanged += App_AppPauseStateChanged;
        }

        private async void InitialiaseImages()
        {
            CurrentImages = await ManageDailyHymns.CreateTodaysImage();
            TodaysHymn = ManageDailyHymns.GetTodaysHymn();
            // Clearing the source first makes the carousel rebind, even if the new value is the
            // same list instance.
            TheCarousel.ItemsSource = null;
            TheCarousel.ItemsSource = CurrentImages;
            TheCarousel.Position = 0;
        }

        private async void App_AppPauseStateChanged(object sender, bool e)
        {
            //re-instantiate as set on pause
            if (e == false)
            {
                CurrentImages = await ManageDailyHymns.CreateTodaysImage();
                TheCarousel.ItemsSource = null;
                TheCarousel.ItemsSource = CurrentImages;
                CurrentDate = ManageDailyHymns.ImageCreationTime;
            }
        }

        void UpdateAds()
        {
            // Without an active ad-removal purchase the banner gets its unit id; otherwise its
            // height is set to zero to hide it.
            if (PurchaseManager.AdRemovalLocalPurchaseIsActive() == false)
                BannerAd.AdUnitId = Common.HymnOfTheDayUnitID;
            else
                BannerAd.HeightRequest = 0;
        }

        void ResetAllButtons()
        {
            Button1.BackgroundColor = Color.White;
            Button2.BackgroundColor = Color.White;
            Button3.BackgroundColor = Color.White;
            Button4.BackgroundColor = Color.White;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            CurrentDate = ManageDailyHymns.ImageCreationTime;

            MyAnalytics.TrackScreen("Inspiration View");
            MyAnalytics.TrackEvent("Entering Inspiration View");
            if (App.HymnDataAvailable == true)
            {
                TodaysHymn = ManageDailyHymns.GetTodaysHymn();

                // Compares dates only, so a creation time of 23:00 yesterday and a current time of
                // 08:00 today counts as a new day and forces a rebuild.
                if (DateTime.Now.Date > CurrentDate.Date) //a new day
                {
                    CurrentImages = await ManageDailyHymns.CreateTodaysImage();
                    TheCarousel.ItemsSource = null;
                    TheCarousel.ItemsSource = CurrentImages;
                    CurrentDate = ManageDailyHymns.ImageCreationTime;
                }

                else if (CurrentImages.Count > 1) //there are already what we are looking for
                {
                    TheCarousel.ItemsSource = CurrentImages;
                }

                else if (ManageDailyHymns.TodaysHyms.Count < 2) //hymns not there yet, initialse
                {
                    CurrentImages = await ManageDailyHymns.CreateTodaysImage();
                    TheCarousel.ItemsSource = null;
                    TheCarousel.ItemsSource = CurrentImages;
                    CurrentDate = ManageDailyHymns.ImageCreationTime;
                }

                else if (CurrentImages.Count == 0) //re populate with reference to source
                {
                    // Takes the source list itself rather than a copy, so later changes to
                    // TodaysHyms show here too.
                    CurrentImages = ManageDailyHymns.TodaysHyms;
                    TheCarousel.ItemsSource = null;
                    TheCarousel.ItemsSource = CurrentImages;
                    CurrentDate = ManageDailyHymns.ImageCreationTime;
                }

                else //just refresh the images
                {
                    TheCarousel.ItemsSource = null;
                    TheCarousel.ItemsSource = ManageDailyHymns.TodaysHyms;
                    CurrentDate = ManageDailyHymns.ImageCreationTime;
                }
            }
            UpdateAds();
        }

        private void TheCarousel_PositionChanged(object sender, PositionChangedEventArgs e)
        {
            UpdatePosition(e.CurrentPosition);
        }

        void UpdatePosition(int pos)
        {
            // Positions 0 to 3 map to Button1 to Button4; any other position leaves every colour
            // as it was, because ResetAllButtons is only called inside a match.
            if (pos == 0)
            {
                ResetAllButtons();
                Button1.BackgroundColor = Color.Purple;
            }

            if (pos == 1)
            {
                ResetAllButtons();
                Button2.BackgroundColor = Color.Purple;
            }

            if (pos == 2)
            {
                ResetAllButtons();
                Button3.BackgroundColor = Color.Purple;
            }

            if (pos == 3)
            {
                ResetAllButtons();
                Button4.BackgroundColor = Color.Purple;
            }
        }

        private async void ShareText_Clicked(object sender, System.EventArgs e)
        {
            if (App.HymnDataAvailable == false)
                return;

            MyAnalytics.TrackEvent("Shared Hymn Text");
            // The shared text is the identifier, a blank line, the verse paragraph, another blank
            // line and three hashtag lines, one of which is built from the identifier.
            await DeviceUtility.ShareTheText(
              TodaysHymn.Identifier + "  \n\n  " +
              TodaysHymn.HymnVerse.Paragraph + "  \n\n" +
              "#HymnOfTheDay\n" + "#Sefela" + TodaysHymn.Identifier + "\n" + "#SelraDex", "Sharing daily hymn");
        }

        private async void ShareImage_Clicked(object sender, System.EventArgs e)
        {
            if (App.HymnDataAvailable == false)
                return;

            try
            {
                // An index past the end of CurrentImages throws, and the catch below turns that
                // into a one-second toast.
                int CurrentImageIndex = TheCarousel.Position;
                //share Image
                await DeviceUtility.ShareFile(CurrentImages[CurrentImageIndex].ImageName, "Sefela" + TodaysHymn.Identifier + "Hymnoftheday");
                MyAnalytics.TrackEvent("Shared Image");
            }
            catch
            {
                UserDiologs.ToastNotification("Sharing Failed", new TimeSpan(0, 0, 0, 1));
            }
        }

        private async void DownloadImage_Clicked(object sender, System.EventArgs e)
        {
            if (App.HymnDataAvailable == false)
                return;

            try
            {
                int CurrentImageIndex = TheCarousel.Position;
                string image = CurrentImages[CurrentImageIndex].ImageName;

                // When permission is already granted the image is saved directly. Otherwise the
                // user is asked once and the check is repeated, because the request alone does not
                // say whether it succeeded.
                if (await Permissions.IsGranted(Permissions.PermissionType.Storage))
                {
                    //save Image
                    UserDiologs.ShowLoading("saving...");
                    DependencyService.Get<IStorage>().SaveFileGallery(image, "Hymnoftheday.png");
                    UserDiologs.HideLoading();
                    UserDiologs.ToastNotification("Downloaded successfully", new TimeSpan(0, 0, 0, 2));
                }
                else
                {
                    await Permissions.RequestPermission(Permissions.PermissionType.Storage, "We need permission to save this file in your gallery", this);
                    if (await Permissions.IsGranted(Permissions.PermissionType.Storage))
                    {
                        //save Image
                        UserDiologs.ShowLoading("saving...");
                        DependencyService.Get<IStorage>().SaveFileGallery(image, "Hymnoftheday.png");
                        UserDiologs.HideLoading();
                        UserDiologs.ToastNotification("Downloaded successfully", new TimeSpan(0, 0, 0, 2));
                        MyAnalytics.TrackEvent("Downloaded Image");
                    }
                    else
                        UserDiologs.ToastNotification("File not saved. No permission granted", new TimeSpan(0, 0, 0, 4));
                }

            }
            catch
            {
                // Hides the loading dialog in case the failure happened after ShowLoading.
                UserDiologs.HideLoading();
                UserDiologs.ToastNotification("File not downloaded", new TimeSpan(0, 0, 0, 4));
            }

        }

        private async void VisitHymnButton_Clicked(object sender, System.EventArgs e)
        {
            if (App.HymnDataAvailable == false)
                return;

            // Search is filled with the same paragraph as Paragraph.
            var selectedSong = new SongItem
            {
                Identifier = TodaysHymn.Identifier,
                Paragraph = TodaysHymn.HymnVerse.Paragraph,
                Search = TodaysHymn.HymnVerse.Paragraph,
                Versenum = TodaysHymn.VerseNumber,
            };

            // The JSON is sent to the hymn view under the query name SerializedSession, the same
            // name this page's property reads.
            var pass = JsonSerialize.Serialize(selectedSong);
            MyAnalytics.TrackEvent("Visiting Inspiraition Hymn");
            await AppShell.Goto(ShellRoutes.HymnViewlink, pass, nameof(SerializedSession));
        }
    }
}
