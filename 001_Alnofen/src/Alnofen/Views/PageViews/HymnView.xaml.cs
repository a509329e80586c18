/*
 * Shows one hymn's verses in a list and lets the user step to neighbouring hymns, select verses to
 * copy, share or send to an image editor, file the hymn under favourite groups and toggle a like.
 * Shell passes a JSON query value to SerializedSession, and its setter calls LoadSong and then
 * SetSong, which refill VerseList and refresh the title, navigation buttons, favourite icon and
 * love label. Verse taps and checkbox changes keep SelectCount, SelectOn and SelectedVerses in
 * step, and the copy, share and art handlers read SelectedVerses. GoBack closes overlay frames,
 * the bottom sheet and any selection one at a time before the page is popped.
 */
using Alnofen.Controls;
using Alnofen.Core;
using Alnofen.Core.Favourite;
using Alnofen.Core.HymnPack;
using Alnofen.Core.ImageSnap;
using Alnofen.Core.InAppPurchases;
using Alnofen.Core.LocalData;
using Alnofen.Core.UserManagement;
using Alnofen.Helper;
using Alnofen.Models;
using Alnofen.Services;
using DIPS.Xamarin.UI.Controls.Sheet;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Debug = Alnofen.Helper.Debug;

#nullable disable

namespace Alnofen.Views.PageViews
{
    [QueryProperty(nameof(SerializedSession), "SerializedSession")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
     public partial class HymnView : ContentPage, INotifyPropertyChanged
    {
        /// <summary>
        /// Bound to SongView as its items source. SetSong clears and refills this same instance,
        /// and the highlight timer and OnDisappearing walk it to reset verse colours.
        /// </summary>
        private ObservableCollection<Verse> VerseList = new ObservableCollection<Verse>();
        /// <summary>
        /// Set by each Art handler before navigating and cleared again in OnDisappearing.
        /// </summary>
        private bool GoingToImageEditor = false;
        /// <summary>
        /// The song currently shown, replaced by every SetSong call; the love handlers read its
        /// Identifier, so a song must be loaded before they run.
        /// </summary>
        private Song pina;
        private bool PageInfoLoaded;
        /// <summary>
        /// Started by SetSong only when a verse or search phrase was targeted; its Elapsed handler
        /// removes the highlight from every verse.
        /// </summary>
        private Timer HighlightTimer = new Timer(0, 5, 0, "HighlightTimer");
        private string _serialSession = "";
        private string _faveLabel;
        private string FaveImagesource = "";
        private bool AllItemsSelected;
        /// <summary>
        /// Ordered hymn list loaded once in the constructor; NextSong and PreviousSong find the
        /// current hymn's position in it by identifier.
        /// </summary>
        private List<Hymn> AllHymns = new List<Hymn>();
        private string _selectallLabel;
        /// <summary>
        /// True while at least one verse is checked by tapping; UpdateSongView copies it to every
        /// verse's CheckVisibility and uses it to open or close the sheet.
        /// </summary>
        bool SelectOn;
        /// <summary>
        /// Running count of checked verses kept by HymnVerse_Tapped; SelectAll sets it to the verse
        /// total and DeselectAll and GoBack reset it to 0.
        /// </summary>
        int SelectCount;

        public event PropertyChangedEventHandler PropertyHasChanged;

        /// <summary>
        /// Shell query target that loads a song: the incoming value is unescaped, the word
        /// "myquestionmark" is turned back into "?", and the JSON is read as a SongItem whose
        /// identifier and verse number go to LoadSong. The getter returns the processed text, not
        /// the raw query value.
        /// </summary>
        public string SerializedSession
        {
            get { return _serialSession; }
            set
            {
                // A null query value becomes an empty string so the unescape call always receives
                // a string.
                _serialSession = Uri.UnescapeDataString(value ?? string.Empty);
                _serialSession = _serialSession.Replace("myquestionmark", "?");
                var PageInfo = JsonSerialize.Deserialize<SongItem>(_serialSession);
                LoadSong(PageInfo.Identifier, PageInfo.Versenum);
                // Set only after LoadSong returns, so it stays false if deserialisation or loading
                // throws.
                PageInfoLoaded = true;
            }
        }

        /// <summary>
        /// This property and the two below raise OnPropertyChanged on every set, so XAML bindings
        /// against this page (BindingContext is the page itself) pick up new icons and labels.
        /// </summary>
        public string FavouriteImageSource
        {
            get { return FaveImagesource; }
            set
            {
                FaveImagesource = value;
                OnPropertyChanged(nameof(FavouriteImageSource));
            }
        }

        public string FavouriteLabel
        {
            get { return _faveLabel; }
            set
            {
                _faveLabel = value;
                OnPropertyChanged(nameof(FavouriteLabel));
            }
        }

        public string SelectAllLabel
        {
            get { return _selectallLabel; }
            set
            {
                _selectallLabel = value;
                OnPropertyChanged(nameof(SelectAllLabel));
            }
        }

        /// <summary>
        /// InitializeComponent must run first, because the named XAML elements such as
        /// FrameSaveHymn are only assigned by it. The page binds to itself, hooks the highlight
        /// timer, hides the save overlay and loads the hymn list used for next and previous.
        /// </summary>
        public HymnView()
        {
            InitializeComponent();
            BindingContext = this;
            this.SetIPhoneSafeArea();
            HighlightTimer.Elapsed += HighlightTimer_Elapsed;
            FrameSaveHymn.IsVisible = false;
            SelectAllLabel = "Select All";
            AllHymns = DataProxy.GetNumericalHymns();
        }

        /// <summary>
        /// Resets every verse's highlight to the hex form of the MyForegroundColor resource, so
        /// that resource has to hold a Color or the cast throws.
        /// </summary>
        private void HighlightTimer_Elapsed(object sender, EventArgs e)
        {
            Debug.Print("Hilightcolor off");
            foreach (Verse el in VerseList)
                el.Highlightcolor = ((Color)Xamarin.Forms.Application.Current.Resources["MyForegroundColor"]).ToHex();
        }

        /// <summary>
        /// Only when the highlight timer is still running is it stopped and each verse's highlight
        /// set to "Transparent"; any exception while doing so is ignored.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (HighlightTimer.IsRunning)
            {
                HighlightTimer.Stop();
                try
                {
                    foreach (var item in VerseList)
                        item.Highlightcolor = "Transparent";
                }
                catch { }
            }
            GoingToImageEditor = false;
        }

        /// <summary>
        /// Runs on each appearance, so a purchase made elsewhere takes effect the next time the
        /// page shows: without the ad-removal purchase the banner gets its unit id, with it the
        /// banner collapses to zero height.
        /// </summary>
        void UpdateAds()
        {
            if (!PurchaseManager.AdRemovalLocalPurchaseIsActive())
                BannerAd.AdUnitId = Common.SongViewUnitID;
            else
                BannerAd.HeightRequest = 0;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            MyAnalytics.TrackScreen("Hymn View");
            MyAnalytics.TrackEvent("Entering Hymn View");
            UpdateAds();
        }
        /// <summary>
        /// The first parameter is the search phrase and the second the hymn identifier, the reverse
        /// of SetSong(number, search). Null search becomes "", null identifier becomes "0", and "0"
        /// means nothing is loaded.
        /// </summary>
        private void LoadSong(string search, string identifer)
        {
            if (search == null) search = "";
            if (identifer == null) identifer = "0";
            if (identifer != "0")
            {
                SetSong(identifer, search);
            }
        }

        /// <summary>
        /// Loads by hymn identifier and verse number; a null or "0" identifier leaves the page
        /// unchanged.
        /// </summary>
        private void LoadSong(string identifier, int verse)
        {
            if (identifier == null) identifier = "0";
            if (identifier != "0")
                SetSong(identifier, verse);
        }

        /// <summary>
        /// Builds the Song for a target verse and redraws the whole page from it. A verse of -1
        /// loads the hymn without starting the highlight timer.
        /// </summary>
        private void SetSong(string identifier, int verse)
        {
            CurrentIdentifier = identifier;
            pina = new Song(identifier, verse);
            HymnTitle.Text = pina.Title;
            songNum.Text = pina.Identifier;
            Author.Text = pina.Author.ToUpper();
            VerseList.Clear();
            Debug.Print($"{songNum.Text} {Author.Text}");
            int count = 0;
            int ScrollPosition = 0;
            // Records the index of the last verse whose colour equals the HighlightColor resource,
            // so the list scrolls there. For four verses with only index 2 highlighted,
            // ScrollPosition ends at 2; with none highlighted it stays 0 and the first verse is
            // centred.
            foreach (var item in pina.GetSefelaVerseList())
            {
                VerseList.Add(item);
                if (item.Highlightcolor == (string)Xamarin.Forms.Application.Current.Resources["HighlightColor"])
                    ScrollPosition = count;
                count++;
            }
            // VerseList is the same instance as before, so the source is cleared and set again to
            // make the list view rebind to the refilled collection.
            SongView.ItemsSource = null;
            SongView.ItemsSource = VerseList;
            SongView.ScrollTo(VerseList[ScrollPosition], ScrollToPosition.Center, false);
            if (Title != pina.Title)
            {
                Debug.Print($"Title not equal. Page Title = {Title} and song title  = {pina.Title}");
                Title = pina.Title;
            }
            // Previous is disabled only on Common.FirstSongNum and next only on
            // Common.lastSongNum; a disabled button is dimmed to 0.1 opacity.
            if (CurrentIdentifier != Common.FirstSongNum)
                ButtonEnable(LeftButtn);
            else
                ButtonDisable(LeftButtn);
            if (CurrentIdentifier != Common.lastSongNum)
                ButtonEnable(RightButton);
            else
                ButtonDisable(RightButton);
            if (FavouriteManager.IsFavourite(songNum.Text))
                FavouritingHymn();
            else
                UnfavouringHymn();
            // The pair's Value, cast to long, decides what the label shows: above 0 it shows the
            // Key; otherwise "1" if the user has liked this hymn, else "Love".
            var Likes = UserManager.GetLoveCount(pina.Identifier);
            var likeCount = (long)Likes.Value;
            if (UserManager.MainUser.Likes.Contains(pina.Identifier))
            {
                LoveHymn();
                if (likeCount > 0)
                    LoveLabel.Text = Likes.Key.ToString();
                else LoveLabel.Text = "1";
            }
            else
            {
                UnloveHymn();
                if (likeCount > 0)
                    LoveLabel.Text = Likes.Key.ToString();
                else LoveLabel.Text = "Love";
            }
            // A failure when counting the view is reported to analytics and the page still
            // finishes loading.
            try
            {
                UserManager.AddViewcount(pina.Identifier);
            }
            catch (Exception e)
            {
                MyAnalytics.TrackCrash(e);
            }
            if (verse != -1) HighlightTimer.start();
        }

        /// <summary>
        /// Same redraw as the verse overload but builds the Song from a search phrase; the
        /// highlight timer starts only when the phrase is non-empty, so NextSong and PreviousSong,
        /// which pass "", never start it.
        /// </summary>
        private void SetSong(string number, string search)
        {
            Debug.Print($"search phrase = {search}");
            CurrentIdentifier = number;
            pina = new Song(number, search);
            HymnTitle.Text = pina.Title;
            songNum.Text = pina.Identifier;
            Author.Text = pina.Author.ToUpper();
            VerseList.Clear();
            Debug.Print($"{songNum.Text} {Author.Text}");
            int count = 0;
            int ScrollPosition = 0;
            foreach (var item in pina.GetSefelaVerseList())
            {
                VerseList.Add(item);
                if (item.Highlightcolor == (string)Xamarin.Forms.Application.Current.Resources["HighlightColor"])
                    ScrollPosition = count;
                count++;
            }
            SongView.ItemsSource = null;
            SongView.ItemsSource = VerseList;
            SongView.ScrollTo(VerseList[ScrollPosition], ScrollToPosition.Center, false);
            if (Title != pina.Title)
            {
                Debug.Print($"Title not equal. Page Title = {Title} and song title  = {pina.Title}");
                Title = pina.Title;
            }
            if (CurrentIdentifier != Common.FirstSongNum)
                ButtonEnable(LeftButtn);
            else
                ButtonDisable(LeftButtn);
            if (CurrentIdentifier != Common.lastSongNum)
                ButtonEnable(RightButton);
            else
                ButtonDisable(RightButton);
            if (FavouriteManager.IsFavourite(songNum.Text))
                FavouritingHymn();
            else
                UnfavouringHymn();

            var Likes = UserManager.GetLoveCount(pina.Identifier);
            var likeCount = (long)Likes.Value;
            if (UserManager.MainUser.Likes.Contains(pina.Identifier))
            {
                LoveHymn();
                if (likeCount > 0)
                    LoveLabel.Text = Likes.Key.ToString();
                else LoveLabel.Text = "1";
            }
            else
            {
                UnloveHymn();
                if (likeCount > 0)
                    LoveLabel.Text = Likes.Key.ToString();
                else LoveLabel.Text = "Love";
            }
            try
            {
                UserManager.AddViewcount(pina.Identifier);
            }
            catch (Exception e)
            {
                MyAnalytics.TrackCrash(e);
            }
            if (search != "") HighlightTimer.start();
        }

        /// <summary>
        /// Disables the view and dims it to 0.1 opacity; ButtonEnable restores full opacity.
        /// </summary>
        void ButtonDisable(View butt)
        {
            butt.IsEnabled = false;
            butt.Opacity = 0.1;
        }

        void ButtonEnable(View butt)
        {
            butt.IsEnabled = true;
            butt.Opacity = 1;
        }

        /// <summary>
        /// Also sets SelectAllLabel as a side effect, so callers use it to refresh the label as
        /// well as to test. An empty verse list counts as all selected and shows "Deselect All".
        /// </summary>
        private bool IsAllItemsSelected()
        {
            var itemsource = (ObservableCollection<Verse>)SongView.ItemsSource;
            foreach (var item in itemsource)
                if (!item.Checked)
                {
                    SelectAllLabel = "Select All";
                    return false;
                }
            SelectAllLabel = "Deselect All";
            return true;
        }

        /// <summary>
        /// Checks every unchecked verse and sets SelectCount to the verse total; whatever state the
        /// sheet was in, it ends open.
        /// </summary>
        private void SelectAll()
        {
            if (IsAllItemsSelected()) return;
            var itemsource = (ObservableCollection<Verse>)SongView.ItemsSource;
            foreach (var item in itemsource)
                if (!item.Checked)
                    item.Checked = true;
            SelectCount = itemsource.Count;
            SheetController.IsOpen = false;
            SelectAllLabel = "Deselect All";
            SheetController.IsOpen = true;
        }

        /// <summary>
        /// Unchecks every verse, zeroes SelectCount and closes the sheet.
        /// </summary>
        private void DeselectAll()
        {
            var itemsource = (ObservableCollection<Verse>)SongView.ItemsSource;
            foreach (var item in itemsource)
                if (item.Checked)
                    item.Checked = false;
            SelectCount = 0;
            SheetController.IsOpen = false;
            SelectAllLabel = "Select All";
        }

        private async void BackBtnn_Clicked(object sender, EventArgs e)
        {
            await GoBack();
        }

        /// <summary>
        /// Each back press undoes one layer, in this order: the new-group frame, the save frame,
        /// the open sheet, then any checked verses. For example, with the group adder showing, the
        /// first press only hides it. The page is popped only when nothing is checked.
        /// </summary>
        private async Task GoBack()
        {
            if (FrameGroupAdder.IsVisible) { HideGroupAdderframe(); return; }
            if (FrameSaveHymn.IsVisible) { HideSaveFrame(); return; }
            if (SheetController.IsOpen) { SheetController.IsOpen = false; return; }
            var itemsource = (ObservableCollection<Verse>)SongView.ItemsSource;
            bool isIn = false;
            foreach (var item in itemsource)
            {
                if (item.Checked)
                {
                    isIn = true;
                    item.Checked = false;
                }
            }
            if (!isIn)
            {
                // An interstitial is considered only when the user's ContriCoin is below 15,
                // InterstitialAdCount is even and ad removal is not purchased. The counter grows
                // on every exit, so exits at counts 0, 2, 4 qualify; if no ad is loaded yet, one
                // is requested for a later exit.
                if (UserManager.MainUser.ContriCoin < 15 && InterstitialAdCount % 2 == 0 && !PurchaseManager.AdRemovalLocalPurchaseIsActive())
                {
                    if (DependencyService.Get<IAdInterstitial>().IsLoaded())
                        await DependencyService.Get<IAdInterstitial>().ShowAd();
                    else DependencyService.Get<IAdInterstitial>().Load(Common.InterstitialUnitID);
                }
                InterstitialAdCount++;
                await Shell.Current.Navigation.PopModalAsync();
            }
            else
            {
                // Verses were checked and have just been cleared, so selection mode ends, the
                // checkboxes are hidden and the sheet closes.
                SelectOn = false;
                SelectCount = 0;
                UpdateSongView();
            }
        }

        /// <summary>
        /// Returning true consumes the hardware back press; GoBack is started without being awaited
        /// and decides itself whether to pop.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            GoBack();
            return true;
        }

        private void SongView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
        }

        /// <summary>
        /// Shows or hides the checkbox of every verse according to SelectOn, and opens the sheet
        /// while selecting and closes it otherwise.
        /// </summary>
        void UpdateSongView()
        {
            foreach (var item in VerseList)
                item.CheckVisibility = SelectOn;
            if (SelectOn)
            {
                SheetController.IsOpen = true;
            }
            else
            {
                SheetController.IsOpen = false;
            }
        }

        /// <summary>
        /// Expects the tapped Grid to hold the CheckBox as child 0 and the Label as child 1.
        /// Changing IsChecked here also raises SelectCheckbox_CheckedChanged, which rebuilds
        /// SelectedVerses. SelectCount never drops below 0, and selection mode stays on while it is
        /// above 0.
        /// </summary>
        private void HymnVerse_Tapped(object sender, EventArgs e)
        {
            var grid = (Grid)sender;
            var checker = (CheckBox)grid.Children[0];
            var theLabel = (Label)grid.Children[1];
            if (checker.IsChecked)//unchecking
            {
                if (SelectCount > 0) SelectCount--;
                checker.IsChecked = false;
                theLabel.TextDecorations = TextDecorations.None;
            }
            else//checking
            {
                SelectCount++;
                theLabel.TextDecorations = TextDecorations.Underline;
                checker.IsChecked = true;
            }
            if (SelectCount > 0) SelectOn = true;
            else SelectOn = false;
            UpdateSongView();
        }

        /// <summary>
        /// Does nothing when the current hymn is not in AllHymns or is already the last one.
        /// </summary>
        void NextSong()
        {
            var index = AllHymns.FindIndex(x => x.Identifier == CurrentIdentifier);
            if (index != -1 && index + 1 < AllHymns.Count)
            {
                SetSong(AllHymns[index + 1].Identifier, "");
                MyAnalytics.TrackEvent("Forward_Next_Song_Button_Tapped");
            }
        }

        /// <summary>
        /// On the first hymn, index - 1 is -1 and indexing the list throws; the catch turns that
        /// into a two-second "Invalid operation" toast.
        /// </summary>
        void PreviousSong()
        {
            try
            {
                var index = AllHymns.FindIndex(x => x.Identifier == CurrentIdentifier);
                if (index != -1)
                {
                    SetSong(AllHymns[index - 1].Identifier, "");
                    MyAnalytics.TrackEvent("Backward_Next_Song_Button_Tapped");
                }
            }
            catch
            {
                UserDiologs.ToastNotification("Invalid operation", new TimeSpan(0, 0, 0, 2));
            }
        }

        private void LeftButtn_Clicked(object sender, EventArgs e)
        {
            PreviousSong();
        }

        private void RightButton_Clicked(object sender, EventArgs e)
        {
            NextSong();
        }

        /// <summary>
        /// Text of the checked verses, rebuilt on each checkbox change; "" means nothing is
        /// selected, and otherwise it starts with the hymn number and a blank line.
        /// </summary>
        string SelectedVerses = "";

        /// <summary>
        /// Copies the selected verses with the hymn number tag appended, or alerts when nothing is
        /// selected.
        /// </summary>
        private async void CopyText_Tapped(object sender, EventArgs e)
        {
            if (SelectedVerses == "")
            {
                await UserDiologs.Alert("Copy Unsuccesful", "No verse was selected for copying. Please select a verse.", this, "Ok");
            }
            else
            {
                await DeviceUtility.ClipBoardSet($"{SelectedVerses}\n\n#Sefela{songNum.Text}\n#SelraDex");
                UserDiologs.ToastNotification("Copying Successful", new TimeSpan(0, 0, 0, 2));
                MyAnalytics.TrackEvent("HymnView_Copying Hymn Text");
            }
        }

        /// <summary>
        /// Toggles between selecting and deselecting every verse, based on the current all-checked
        /// state.
        /// </summary>
        private void SelectAll_Tapped(object sender, EventArgs e)
        {
            if (IsAllItemsSelected())
            {
                DeselectAll();
                return;
            }
            SelectAll();
        }

        /// <summary>
        /// Sends the same text as copying to the platform share sheet; with nothing selected, an
        /// alert is shown instead.
        /// </summary>
        private async void Share_Tapped(object sender, EventArgs e)
        {
            if (SelectedVerses == "")
            {
                await UserDiologs.Alert("Share Unsuccesful", "No verse was selected for sharing. Please select a verse.", this, "Ok");
            }
            else
            {
                await DeviceUtility.ShareTheText($"{SelectedVerses}\n\n#Sefela{songNum.Text}\n#SelraDex", "Sharing Hymn Verses");
                MyAnalytics.TrackEvent("HymnView_Sharing Hymn Text");
            }
        }

        /// <summary>
        /// Rebuilds SelectedVerses from every checked verse in list order. For hymn 12 with verses
        /// "A" and "B" checked, the loop gives "A\nB\n", Trim removes the trailing newline, and the
        /// result is "12\n\nA\nB".
        /// </summary>
        private void SelectCheckbox_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            var checkBox = (CheckBox)sender;
            var parent = (Grid)checkBox.Parent;
            var theLabel = (Label)parent.Children[1];

            if (e.Value)
            {
                theLabel.TextDecorations = TextDecorations.Underline;
            }
            else
            {
                theLabel.TextDecorations = TextDecorations.None;
            }

            // Called only to refresh SelectAllLabel; its return value is not used here.
            IsAllItemsSelected();
            SelectedVerses = "";

            var itemsource = (ObservableCollection<Verse>)SongView.ItemsSource;
            foreach (var item in itemsource)
                if (item.Checked) // checked
                    SelectedVerses += $"{item.Paragraph}\n";
            SelectedVerses = SelectedVerses.Trim();
            if (SelectedVerses != "")
            {
                // Hymn navigation is locked while any verse is selected; when the last one is
                // cleared, the checkboxes are hidden and both buttons are enabled again.
                DisableNavigationButtons();
                SelectedVerses = $"{songNum.Text}\n\n{SelectedVerses}";
            }
            else
            {
                foreach (var item in itemsource)
                    item.CheckVisibility = false;
                EnableNavigationButtons();
            }
        }

        /// <summary>
        /// Tapping a favourite removes it at once. Otherwise the group list is reloaded from
        /// FavouriteManager and the save overlay opens so the user can pick a group.
        /// </summary>
        private void Fave_Tapped(object sender, EventArgs e)
        {
            if (FavouriteManager.IsFavourite(songNum.Text))
            {
                FavouriteManager.RemoveHymn(songNum.Text);
                UnfavouringHymn();
            }
            else
            {
                Thelist.ItemsSource = null;
                Thelist.ItemsSource = FavouriteManager.GetCustomGroups();
                ShowSaveFrame();
                MyAnalytics.TrackEvent("Saving Favourite Hymn");
            }
        }

        [SuppressMessage("Minor Code Smell", "S1172:Unused method parameters should be removed", Justification = "<Pending>")]
        private void AddGroupButton_Clicked(object sender, EventArgs e)
        {
            ShowGroupAdderFrame();
        }

        [SuppressMessage("Major Bug", "S2589:Boolean expressions should not be gratuitous", Justification = "<Pending>")]
        private void Thelist_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Resetting SelectedItem to null raises this event again with a null item, and this
            // return stops that second call.
            if (e.SelectedItem == null) return;
            Thelist.SelectedItem = null;
            // The star icon changes only when the add reports success; the save frame closes
            // either way.
            if (FavouriteManager.AddHymnInGroup((e.SelectedItem as FaveGroup).GroupName, songNum.Text))
                FavouritingHymn();
            HideSaveFrame();
        }

        [SuppressMessage("Major Bug", "S2589:Boolean expressions should not be gratuitous", Justification = "<Pending>")]
        private void SaveBttn_Clicked(object sender, EventArgs e)
        {
            // A null or empty group name gives an alert, which is not awaited, and the frame stays
            // open.
            if (!string.IsNullOrEmpty(GroupNameEntry.Text))
            {
                if (FavouriteManager.AddHymnInGroup(GroupNameEntry.Text, songNum.Text))
                    FavouritingHymn();
                HideGroupAdderframe();
            }
            else
            {
                UserDiologs.Alert("Invalid Name", "please enter a valid name", this, "Ok");
            }
        }

        [SuppressMessage("Minor Code Smell", "S1172:Unused method parameters should be removed", Justification = "<Pending>")]
        private void Cancelbutton_Clicked(object sender, EventArgs e)
        {
            HideGroupAdderframe();
        }

        /// <summary>
        /// Shows the group picker, dims and disables the verse list, and closes the sheet and the
        /// new-group frame.
        /// </summary>
        private void ShowSaveFrame()
        {
            FrameSaveHymn.IsVisible = true;
            SongView.Opacity = 0.2;
            SongView.IsEnabled = false;
            FrameGroupAdder.IsVisible = false;
            SheetController.IsOpen = false;
        }

        /// <summary>
        /// Hiding either overlay restores the list and always reopens the sheet, whatever its state
        /// before the overlay.
        /// </summary>
        private void HideSaveFrame()
        {
            FrameSaveHymn.IsVisible = false;
            SongView.Opacity = 1;
            SongView.IsEnabled = true;
            SheetController.IsOpen = true;
        }

        /// <summary>
        /// Replaces the save frame with the new-group frame and keeps the verse list dimmed and
        /// disabled.
        /// </summary>
        private void ShowGroupAdderFrame()
        {
            FrameSaveHymn.IsVisible = false;
            FrameGroupAdder.IsVisible = true;
            SongView.Opacity = 0.2;
            SheetController.IsOpen = false;
            SongView.IsEnabled = false;
        }

        private void HideGroupAdderframe()
        {
            FrameGroupAdder.IsVisible = false;
            SongView.Opacity = 1;
            SheetController.IsOpen = true;
            SongView.IsEnabled = true;
        }

        private void EnableNavigationButtons()
        {
            ButtonEnable(RightButton);
            ButtonEnable(LeftButtn);
        }

        private void DisableNavigationButtons()
        {
            ButtonDisable(RightButton);
            ButtonDisable(LeftButtn);
        }

        /// <summary>
        /// Sets the filled star icon and the "unfavourite" label through the bound properties.
        /// </summary>
        private void FavouritingHymn()
        {
            FavouriteImageSource = "baseline_star_black_18";
            FavouriteLabel = "unfavourite";
        }

        /// <summary>
        /// Sets the outline star and "favourite" label, and also closes the sheet.
        /// </summary>
        private void UnfavouringHymn()
        {
            FavouriteImageSource = "baseline_star_border_black_18";
            FavouriteLabel = "favourite";
            SheetController.IsOpen = false;
        }

        /// <summary>
        /// The icon changes before the like is added or removed, and the count is read again
        /// afterwards so the label reflects the update. A new like also pulses the button to twice
        /// its size and back, 500 ms each way.
        /// </summary>
        private async void LoveButton_Clicked(object sender, EventArgs e)
        {
            if (UserManager.MainUser.Likes.Contains(pina.Identifier))//Already liked
            {
                UnloveHymn();
                MyAnalytics.TrackEvent("UnLoving a Hymn");
                UserManager.RemoveLike(pina.Identifier);
                var Likes = UserManager.GetLoveCount(pina.Identifier);
                if ((long)Likes.Value > 0)
                    LoveLabel.Text = Likes.Key.ToString();
                else LoveLabel.Text = "Love";
            }
            else
            {
                LoveHymn();
                MyAnalytics.TrackEvent("Loving a Hymn");
                UserManager.AddLike(pina.Identifier);
                var Likes = UserManager.GetLoveCount(pina.Identifier);
                if ((long)Likes.Value > 0)
                    LoveLabel.Text = Likes.Key.ToString();
                else LoveLabel.Text = "1";
                await LoveButton.ScaleTo(2, 500);
                await LoveButton.ScaleTo(1, 500);
            }
        }

        /// <summary>
        /// The two methods below swap the love button's image between the filled and outline files.
        /// </summary>
        void LoveHymn()
        {
            LoveButton.Source = ImageSource.FromFile("red_love");
        }

        void UnloveHymn()
        {
            LoveButton.Source = ImageSource.FromFile("twotone_favorite_border_black_18");
        }

        /// <summary>
        /// Builds an image request from the selected verses, which may be "" if none are checked,
        /// with artboard 1, the white logo and white text. The leading "#" is removed from the hex
        /// colour, and the model is sent as JSON under the SerializedSession query key.
        /// </summary>
        private async void Art1_Clicked(object sender, EventArgs e)
        {
            GoingToImageEditor = true;
            var imageModel = new ImageModel
            {
                BackgroundImage = backgroundImages.Artboard1.Value,
                LogoImage = LogoImages.WhiteLogo.Value,
                AuthorInfo = "",
                ColorHex = Color.White.ToHex().Remove(0, 1),
                Title = $"Sefela {songNum.Text}",
                Paragraph = SelectedVerses
            };
            await AppShell.Goto(ShellRoutes.ImageViewlink, JsonSerialize.Serialize(imageModel), "SerializedSession");
        }

        /// <summary>
        /// Same request as Art1 but with artboard 2, the black logo and black text.
        /// </summary>
        private async void Art2_Clicked(object sender, EventArgs e)
        {
            GoingToImageEditor = true;
            var imageModel = new ImageModel
            {
                BackgroundImage = backgroundImages.Artboard2.Value,
                LogoImage = LogoImages.BlackLogo.Value,
                AuthorInfo = "",
                ColorHex = Color.Black.ToHex().Remove(0, 1),
                Title = $"Sefela {songNum.Text}",
                Paragraph = SelectedVerses
            };
            await AppShell.Goto(ShellRoutes.ImageViewlink, JsonSerialize.Serialize(imageModel), "SerializedSession");
        }

        /// <summary>
        /// Same request with artboard 3, the black logo and black text.
        /// </summary>
        private async void Art3_Clicked(object sender, EventArgs e)
        {
            GoingToImageEditor = true;
            var imageModel = new ImageModel
            {
                BackgroundImage = backgroundImages.Artboard3.Value,
                LogoImage = LogoImages.BlackLogo.Value,
                AuthorInfo = "",
                ColorHex = Color.Black.ToHex().Remove(0, 1),
                Title = $"Sefela {songNum.Text}",
                Paragraph = SelectedVerses
            };
            await AppShell.Goto(ShellRoutes.ImageViewlink, JsonSerialize.Serialize(imageModel), "SerializedSession");
        }
    }
}
