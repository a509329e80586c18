/*
 * Shows hymns in alphabetical order beside a jump list of first letters, where tapping a letter
 * scrolls the main list to that letter's first hymn. LoadData is the single refresh path: it reads
 * the hymn list from DataProxy, binds it, and rebuilds the jump list from the same list. Data and
 * resume events call it again, and InitialLoadingComplete holds back the appearing and resume
 * reloads until the first load has finished.
 */
using Alnofen.Controls;
using Alnofen.Core.LocalData;
using Alnofen.Helper;
using Alnofen.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Alnofen.Views.PageViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListAlpha : ContentView
    {
        /// <summary>
        /// Set by the constructor or by the ListNumeric completion handler after a load.
        /// </summary>
        private bool InitialLoadingComplete;
        /// <summary>
        /// Label currently scaled up in the jump list, shrunk back on the next tap.
        /// </summary>
        private Label PreviousButton;

        public ListAlpha()
        {
            InitializeComponent();

            TabManager.ParentAppearing += TabManager_ParentAppearing;
            ListNumeric.ListNumericCompleted += ListNumeric_ListNumericCompleted;
            App.AppPauseStateChanged += App_AppPauseStateChanged;
            DataProxy.InformationLoaded += DataProxy_InformationLoaded1;

            LoadData();

            UserDiologs.HideLoading();
            InitialLoadingComplete = true;
        }

        private void DataProxy_InformationLoaded1(object sender, System.EventArgs e)
        {
            LoadData();
        }

        /// <summary>
        /// A false argument means the app is no longer paused.
        /// </summary>
        private void App_AppPauseStateChanged(object sender, bool e)
        {
            if (!e && InitialLoadingComplete)
            {
                LoadData();
            }
        }

        private void TabManager_ParentAppearing(object sender, System.EventArgs e)
        {
            if (InitialLoadingComplete)
            {
                LoadData();
            }
        }

        private void ListNumeric_ListNumericCompleted(object sender, System.EventArgs e)
        {

            Device.BeginInvokeOnMainThread(() =>
            {
                LoadData();

                UserDiologs.HideLoading();
                InitialLoadingComplete = true;
            });

        }

        /// <summary>
        /// The same list feeds both views, so jump entries always point at hymns that are in
        /// Thelist.
        /// </summary>
        private void LoadData()
        {
            var myhymns = DataProxy.GetAlphabeticalHymns();
            Thelist.ItemsSource = myhymns;
            PopulateJumpList(myhymns);
        }

        private void Jumplist_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {


        }

        async private void Thelist_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                Hymn hym = (Hymn)e.SelectedItem;



                // Clearing the selection lets the same hymn be chosen again; the event then fires
                // with null, which the check above ignores.
                Thelist.SelectedItem = null;
                var song = new SongItem { Identifier = hym.Identifier, Search = "" };

                string serializedDSong = song.Serialize();
                // The hymn is passed to the hymn view as serialized text under the
                // "SerializedSession" key.
                await AppShell.Goto(ShellRoutes.HymnViewlink, serializedDSong, "SerializedSession");
            }
        }


        private void PopulateJumpList(System.Collections.Generic.List<Hymn> hymns)
        {

            System.Collections.Generic.List<AlphaPosition> positions = new System.Collections.Generic.List<AlphaPosition>();
            char last = ' ';
            // One entry is added wherever the first letter changes, so titles "Abide", "Amazing",
            // "Be" give A at Abide and B at Be.
            for (int i = 0; i < hymns.Count; i++)
            {
                Hymn hym = hymns[i];
                if (last == ' ')
                {
                    AlphaPosition alph = new AlphaPosition();
                    last = hym.Title[0];
                    alph.Alpha = last;
                    alph.Position = (int)hym.Number;
                    alph.hymn = hym;
                    positions.Add(alph);

                }

                if (hym.Title[0] != last)
                {
                    AlphaPosition alph = new AlphaPosition();
                    last = hym.Title[0];
                    alph.Alpha = last;
                    alph.Position = (int)hym.Number;
                    alph.hymn = hym;
                    positions.Add(alph);

                }

            }

            // Clearing first makes the control bind the new list.
            Jumplist.ItemsSource = null;
            Jumplist.ItemsSource = positions;
        }

        private void TapGestureRecognizer_Tapped(object sender, System.EventArgs e)
        {

            if (PreviousButton != null)
            {
                PreviousButton.ScaleTo(1, 250);
            }


            // The jump list template is a Grid whose first child is the letter label and whose
            // binding context is the AlphaPosition.
            Grid grid = (Grid)sender;
            Label lb = (Label)grid.Children[0];
            Debug.Print(lb.Text);
            AlphaPosition alph = (AlphaPosition)grid.BindingContext;

            Thelist.ScrollTo(alph.hymn, ScrollToPosition.Start, false);

            lb.ScaleTo(2);

            PreviousButton = lb;


        }
    }
}
