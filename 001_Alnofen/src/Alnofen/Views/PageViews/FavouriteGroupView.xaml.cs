/*
 * Shows one favourite group, named by a Shell query value, either as a flat list of hymns or, when
 * the group has subgroups, as a list of subgroups that drills down into their hymns. The
 * SerializedSession setter only stores the decoded name, and OnAppearing later looks it up through
 * FavouriteManager and decides which of the two lists is visible. The isOnSubgroupTheList flag is
 * shared by the subgroup handler, OnAppearing and GoBack, so back first returns from a subgroup's
 * hymns to the subgroup list before closing the modal page.
 */
using System;
using Alnofen.Core.InAppPurchases;
using Alnofen.Core.Favourite;
using Alnofen.Helper;
using Alnofen.Controls;
using Alnofen.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Alnofen.Views.PageViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [QueryProperty(nameof(SerializedSession), nameof(SerializedSession))]
    public partial class FavouriteGroupView : ContentPage
    {
        /// <summary>
        /// Empty means no group was supplied, in which case OnAppearing leaves both lists as they
        /// are.
        /// </summary>
        private string CurrentGroupName { get; set; }

        private string _serialSession = "";
        public string SerializedSession
        {
            get { return _serialSession; }
            set
            {
                // Null becomes an empty string, and the token "myquestionmark" is turned back into
                // "?", so "Whymyquestionmark" becomes the group name "Why?".
                _serialSession = Uri.UnescapeDataString(value ?? string.Empty);
                _serialSession = _serialSession.Replace("myquestionmark", "?");
                CurrentGroupName = _serialSession;
            }
        }

        private void UpdateView(FaveGroup item)
        {
            TopframeTitleLabel.Text = item.GroupName;
            // Clearing ItemsSource first makes the list reload even when the same collection is
            // assigned again.
            Thelist.ItemsSource = null;
            Thelist.ItemsSource = item.AssociatedHymns;
        }

        public FavouriteGroupView()
        {
            InitializeComponent();
            CurrentGroupName = "";
            this.SetIPhoneSafeArea();
        }

        void UpdateAds()
        {
            // If ad removal local purchase is not active
            if (PurchaseManager.AdRemovalLocalPurchaseIsActive() == false)
            {
                // Set pertinent ad unit id for current page
                BannerAd.AdUnitId = Common.FavouriteUnitID;
            }
            else
            {
                // Remove the height for this ad so it won't show an empty spot
                BannerAd.HeightRequest = 0;
            }
        }

        private void BackBtnn_Clicked(object sender, EventArgs e)
        {
            GoBack();
        }

        protected override bool OnBackButtonPressed()
        {
            GoBack();
            // Returning true consumes the hardware back press, so GoBack alone decides between
            // leaving the subgroup and closing the page.
            return true;
        }

        private void GoBack()
        {
            // While a subgroup's hymns are shown, back restores the subgroup list and the group
            // title instead of leaving the page.
            if (isOnSubgroupTheList == true)
            {
                TheCustomSystemlist.IsVisible = true;
                Thelist.IsVisible = false;
                isOnSubgroupTheList = false;
                TopframeTitleLabel.Text = CurrentGroupName;
            }
            else
            {
                Shell.Current.Navigation.PopModalAsync();
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            MyAnalytics.TrackScreen("Favourite Group View");
            MyAnalytics.TrackEvent("Entering Favourite Group View");
            if (CurrentGroupName != "")
            {
                var groups = FavouriteManager.GetGroupsWithName(CurrentGroupName);

                // Exactly one match is either a plain group or a group with subgroups; no match
                // changes nothing.
                if (groups.Count == 1)
                {
                    var item = groups[0];

                    if (item.HasSubGroup)
                    {
                        // The flag survives returning from the hymn view, so the drilled-in hymn
                        // list is shown again, filled from the matched group's hymns and subgroup
                        // name.
                        if (isOnSubgroupTheList == true)
                        {
                            Thelist.IsVisible = true;
                            TheCustomSystemlist.IsVisible = false;
                            Thelist.ItemsSource = null;
                            Thelist.ItemsSource = item.AssociatedHymns;
                            TopframeTitleLabel.Text = item.SubGroupName;

                        }
                        else
                        {
                            TheCustomSystemlist.IsVisible = true;
                            Thelist.IsVisible = false;
                            TopframeTitleLabel.Text = item.GroupName;

                            TheCustomSystemlist.ItemsSource = null;
                            // Every group sharing this GroupName is listed, giving the subgroups
                            // to choose from.
                            TheCustomSystemlist.ItemsSource = FavouriteManager.GetAllGroups().FindAll(x => x.GroupName == item.GroupName);
                        }
                    }
                    else
                    {
                        TheCustomSystemlist.IsVisible = false;
                        Thelist.IsVisible = true;
                        UpdateView(item);
                    }
                }
                else if (groups.Count > 1 && isOnSubgroupTheList == false)
                {
                    TheCustomSystemlist.IsVisible = true;
                    Thelist.IsVisible = false;
                    TopframeTitleLabel.Text = groups[0].GroupName;
                    TheCustomSystemlist.ItemsSource = null;
                    TheCustomSystemlist.ItemsSource = groups;
                }

            }
            UpdateAds();
        }

        private async void Thelist_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                Hymn SelectedHymn = (Hymn)e.SelectedItem;
                // Clearing the selection lets the same hymn be tapped again; the handler then
                // fires with null, which the check above ignores.
                Thelist.SelectedItem = null;
                // Only the identifier is carried to the hymn view, with an empty search and a
                // verse number of -1.
                var item = new SongItem()
                {
                    Identifier = SelectedHymn.Identifier,
                    Search = "",
                    Versenum = -1
                };
                string serializedItem = JsonSerialize.Serialize(item);
                await AppShell.Goto(ShellRoutes.HymnViewlink, serializedItem, nameof(SerializedSession));
            }
        }

        private bool isOnSubgroupTheList = false;
        private void TheCustomSystemlist_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                FaveGroup SelectedGroup = (FaveGroup)e.SelectedItem;
                TheCustomSystemlist.IsVisible = false;
                Thelist.IsVisible = true;
                // Setting the flag makes GoBack and OnAppearing treat the page as drilled into a
                // subgroup.
                isOnSubgroupTheList = true;

                Thelist.ItemsSource = null;
                Thelist.ItemsSource = SelectedGroup.AssociatedHymns;
                TopframeTitleLabel.Text = SelectedGroup.SubGroupName;

                // Resetting the selection re-raises this handler with null, which the check at the
                // top ignores.
                TheCustomSystemlist.SelectedItem = null;
            }
        }
    }
}
