/*
 * Runs the search page: it turns the search bar's text into a list of song results with the
 * matched words highlighted, and opens a hymn view when a result is chosen. Text changes, the
 * search button and the two mode taps all go through GetSearchResults. That method uses the shared
 * isTitleSearch flag to choose a title search or an any-text search, then passes the results to
 * OrganiseList, which marks up each item's Search text. Choosing a result strips that markup,
 * records a search count and analytics, serializes the item and navigates to the hymn view. While
 * the bar is empty, a list of up to seven most-searched hymns is shown instead.
 */
using Alnofen.Controls;
using Alnofen.Core;
using Alnofen.Core.InAppPurchases;
using Alnofen.Core.Search;
using Alnofen.Core.UserAnalytics;
using Alnofen.Core.UserManagement;
using Alnofen.Helper;
using Alnofen.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Alnofen.Views.PageViews {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchView : ContentPage {
        private SearchEngine searchEngine = new SearchEngine();
        /// <summary>
        /// Set only by the constructor and the two tap handlers; read by GetSearchResults and by
        /// result selection to decide what the chosen item's Search text becomes.
        /// </summary>
        private bool isTitleSearch = true;

        /// <summary>
        /// Single-character words found here are left unwrapped. Each Replace in OrganiseList runs
        /// on text that may already hold inserted markup, so wrapping "s" would also rewrite the
        /// "s" inside "strong".
        /// </summary>
        private List<char> highlightMarkupChars = new List<char>() { '<', '>', '=', '{', '}', 's', 't', 'r', 'o', 'n', 'g', 'y', 'l', 'c', 'r', ':', 'e', 'd' };
        /// <summary>
        /// Used only for a substring test in ColorWord, so a multi-letter word like "color" or
        /// "red" is left as is; the {} is never filled in.
        /// </summary>
        private String htlmcommand = "<strong style=\"color:red\">{}</strong>";

        public SearchView() {
            InitializeComponent();
            this.SetIPhoneSafeArea();
            TitleFrame.BackgroundColor = (Color)Application.Current.Resources[ "UnselectedColorKey" ];
            AnyTextFrame.BackgroundColor = Color.Transparent;
            isTitleSearch = true;
        }

        /// <summary>
        /// Without an active ad-removal purchase the banner gets its unit id; otherwise it is
        /// collapsed to zero height.
        /// </summary>
        public void UpdateAds() {
            if ( !PurchaseManager.AdRemovalLocalPurchaseIsActive() ) {
                BannerAd.AdUnitId = Common.SearchUnitID;

            } else {
                BannerAd.HeightRequest = 0;
            }
        }


        protected override void OnAppearing() {
            base.OnAppearing();

            // check if the view should show the mostsearch view(list of hymns most searched)
            if ( Searchbar.Text == null ) {
                MostSeachedView.IsVisible = true;
            } else if ( Searchbar.Text.Length < 1 ) {
                MostSeachedView.IsVisible = true;
            } else {
                MostSeachedView.IsVisible = false;
            }

            // Update Most Searched list
            if ( AllStatistics.MostSearchedDataLoaded == true ) {
                // Clearing ItemsSource first makes the list rebind to the new collection.
                MostSeachedView.ItemsSource = null;
                MostSeachedView.ItemsSource = AllStatistics.MostSearchedList.Take(7).ToList();
            } else {
                MostSeachedView.IsVisible = false;
            }

            UpdateAds();
        }

        /// <summary>
        /// Worked examples: "o" returns "o", "red" returns "red", "a" is not in the char list and
        /// gets wrapped, and "love" becomes the strong-tagged red "love".
        /// </summary>
        private string ColorWord( string word ) {
            if ( word.Length == 1 ) {
                if ( highlightMarkupChars.Contains(word[0]) ) {
                    return word;
                }
            } else if ( htlmcommand.Contains(word) ) {
                return word;
            }
            return "<strong style=\"color:red\">" + word + "</strong>";
        }

        private void Searchbar_TextChanged( object sender, TextChangedEventArgs e ) {

            // check if the text is null or empty, then clear the itemsource
            if ( e.NewTextValue == "" ) {
                SearchListView.ItemsSource = null;
                SearchListView.ItemsSource = new List<SongItem>();
                MostSeachedView.IsVisible = true;
            } else {
                MostSeachedView.IsVisible = false;
                string serachword = e.NewTextValue;

                List<SongItem> songList;
                songList = GetSearchResults(serachword); // get information from searchengine

                SearchListView.ItemsSource = null; // This ensure that the titles are working properly
                SearchListView.ItemsSource = songList; // Put the list into the itemsource
            }
        }

        private List<SongItem> GetSearchResults( string searchword ) {
            if ( isTitleSearch ) {
                var songList = searchEngine.PerformSearch(searchword);
                return OrganiseList(songList);
            } else {
                var songList = searchEngine.PerformAdvSearch(searchword);
                return OrganiseList(songList);
            }
        }

        /// <summary>
        /// Edits each item's Search in place and returns the same list. The words come from
        /// Searchbar.Text, not from the searched word, and string.Replace is case-sensitive, so
        /// "Love" does not highlight "love".
        /// </summary>
        private List<SongItem> OrganiseList( List<SongItem> list ) {
            for ( int i = 0; i < list.Count; i++ ) {
                line words = new line(Searchbar.Text);
                foreach ( var item in words.getWords() ) {
                    list[i].Search = list[i].Search.Replace(item.getWord(), ColorWord(item.getWord()));
                }
            }

            return list;
        }

        /// <summary>
        /// Setting SelectedItem to null lets the same row be picked again; the null it raises is
        /// ignored by the guard above.
        /// </summary>
        private async void SearchListView_ItemSelected( object sender, SelectedItemChangedEventArgs e ) {
            if ( e.SelectedItem != null ) {
                SongItem Selecteditem = (SongItem)e.SelectedItem; // Get information of item selected
                SearchListView.SelectedItem = null;
                // Removes the highlight markup so it is not carried into the serialized item.
                Selecteditem.Search = Selecteditem.Search.Replace("<strong style=\"color:red\">", "");
                Selecteditem.Search = Selecteditem.Search.Replace("</strong>", "");
                // Title searches pass no search text on, while any-text searches pass the matching
                // paragraph.
                if ( isTitleSearch ) {
                    Selecteditem.Search = "";
                } else {
                    Selecteditem.Search = Selecteditem.Paragraph;
                }
                UserManager.AddSearchcount(Selecteditem.Identifier);
                MyAnalytics.TrackEvent("Searching");
                var serializedItem = JsonSerialize.Serialize(Selecteditem);
                await AppShell.Goto(ShellRoutes.HymnViewlink, serializedItem, "SerializedSession");
            }
        }

        // this allows the user to type the identifer number eg: G23 and hit the search button to find the hymn specified
        private async void Searchbar_SearchButtonPressed( object sender, EventArgs e ) {
            String searchtext = Searchbar.Text;
            if ( string.IsNullOrEmpty(searchtext) ) { return; }
            // If the text holds a number, GetIdentifier supplies the identifier for a direct jump;
            // otherwise a normal search runs.
            line linenumber = new line(searchtext);
            // if it contains a identifier number then go to the respective hymn
            if ( linenumber.ContainsNumber() ) {
                // Update search count with identifier
                SongItem Selecteditem = new SongItem() { Search = "", Identifier = linenumber.GetIdentifier() };
                // A direct jump still counts as a search and is tracked the same way as choosing a
                // listed result.
                UserManager.AddSearchcount(Selecteditem.Identifier);
                MyAnalytics.TrackEvent("Searching");
                var serializedItem = JsonSerialize.Serialize(Selecteditem);
                await AppShell.Goto(ShellRoutes.HymnViewlink, serializedItem, "SerializedSession");
            } else { // if it does not contain a number then just call search features
                // Unlike TextChanged, this path leaves the most-searched list's visibility
                // unchanged.
                List<SongItem> songList;
                songList = GetSearchResults(searchtext);
                SearchListView.ItemsSource = null;
                SearchListView.ItemsSource = songList;
            }
        }

        // Change the frame color
        private void Title_Tapped( object sender, EventArgs e ) {
            // Both tap handlers swap which frame is highlighted, set the mode flag, and re-run a
            // non-empty search so the shown results match the new mode.
            TitleFrame.BackgroundColor = (Color)Application.Current.Resources[ "UnselectedColorKey" ];
            AnyTextFrame.BackgroundColor = Color.Transparent;
            isTitleSearch = true;

            // refeshes the list
            if ( Searchbar.Text != null && Searchbar.Text != "" ) {
                List<SongItem> songList;
                songList = GetSearchResults(Searchbar.Text);
                SearchListView.ItemsSource = null;
                SearchListView.ItemsSource = songList;
            }
        }

        private void AnyText_Tapped( object sender, EventArgs e ) {
            AnyTextFrame.BackgroundColor = (Color)Application.Current.Resources[ "UnselectedColorKey" ];
            TitleFrame.BackgroundColor = Color.Transparent;
            isTitleSearch = false;

            // refeshes the list
            if ( Searchbar.Text != null && Searchbar.Text != "" ) {
                List<SongItem> songList;
                songList = GetSearchResults(Searchbar.Text);
                SearchListView.ItemsSource = null;
                SearchListView.ItemsSource = songList;
            }
        }

        /// <summary>
        /// Most-searched entries are Hymn objects, turned into a SongItem with empty Search and
        /// Paragraph; no search count or analytics event is recorded here.
        /// </summary>
        private async void MostSeachedView_ItemSelected( object sender, SelectedItemChangedEventArgs e ) {
            if ( e.SelectedItem != null ) {
                Hymn Selecteditem = (Hymn)e.SelectedItem; // Get information of item selected
                MostSeachedView.SelectedItem = null;
                SongItem hymn = new SongItem() { Identifier = Selecteditem.Identifier, Search = "", Paragraph = "" };
                var serializedItem = JsonSerialize.Serialize(hymn);
                await AppShell.Goto(ShellRoutes.HymnViewlink, serializedItem, "SerializedSession");
            }
        }
    }
}
