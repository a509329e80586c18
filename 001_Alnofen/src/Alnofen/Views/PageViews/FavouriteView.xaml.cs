	/*
	 * Shows the user's favourite groups as a list, one row per group name, and lets the user add,
	 * rename and delete groups through the favourite manager. Adding uses an overlay frame: the
	 * list is disabled and dimmed while the frame is open, and a successful save or a cancel
	 * restores it. Rename and delete come from swipe items whose CommandParameter is the FaveGroup
	 * of the row. Each time the page appears it reloads the list, sets up the banner ad and
	 * records analytics.
	 */
	using Alnofen.Core.InAppPurchases;
using Alnofen.Helper;
using Alnofen.Models;
using Acr.UserDialogs;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Alnofen.Views.PageViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FavouriteView : ContentPage
    {
        public FavouriteView()
        {
            this.InitializeComponent();
            this.SetIPhoneSafeArea();
        }

        /// <summary>
        /// When the ad-removal purchase is active, the banner is collapsed to zero height rather
        /// than given a unit id. Because this runs on every appearance, a purchase made elsewhere
        /// takes effect the next time the page shows.
        /// </summary>
        void UpdateAds()
        {
            bool canShowAds = !PurchaseManager.AdRemovalLocalPurchaseIsActive();

            if (canShowAds)
            {
                BannerAd.AdUnitId = Common.FavouriteUnitID;
            }
            else
            {
                BannerAd.HeightRequest = 0;
            }

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The list is reloaded on every appearance, so changes made on the group page show up
            // when the user returns.
            RefreshGroupList();
            UpdateAds();
            MyAnalytics.TrackScreen("Favourite View");
            MyAnalytics.TrackEvent("Entering Favourite View");
        }

        private async void Thelist_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                var group = e.SelectedItem as FaveGroup;
                // Clearing the selection lets the same group be tapped again. This raises
                // ItemSelected a second time with null, which the guard above ignores.
                Thelist.SelectedItem = null;

                await AppShell.Goto(ShellRoutes.FavGroupViewlink, group.GroupName, "SerializedSession");
            }
        }

        private void AddGroupButton_Clicked(object sender, EventArgs e)
        {
            AddGroupFrame.IsVisible = true;
            Thelist.IsEnabled = false;
            Thelist.Opacity = 0.2;
        }

        void RefreshGroupList()
        {
            // Keeps the first entry for each GroupName, so two entries named "Work" produce a
            // single row.
            var distinct = Core.Favourite.FavouriteManager.GetAllGroups()
                .GroupBy(p => p.GroupName)
                .Select(g => g.First())
                .ToList();

            // Setting the source to null first makes the list drop its old items before it binds
            // the new ones.
            Thelist.ItemsSource = null;
            Thelist.ItemsSource = distinct;

        }

        private void SaveBttn_Clicked(object sender, EventArgs e)
        {
            try
            {
                string groupsName = (GroupNameEntry.Text ?? "").Trim();

                var nameExist = Core.Favourite.FavouriteManager.IsGroupNameTaken(groupsName);

                // After trimming, the name needs more than two characters: "ab" is rejected and
                // "abc" is accepted. A short name that is not taken reaches the invalid-name
                // alert.
                if(groupsName.Length>2 && nameExist == false)
                {
                    Core.Favourite.FavouriteManager.CreateGroup(groupsName);

                    AddGroupFrame.IsVisible = false;

                    UserDiologs.ToastNotification("Group created successfully", TimeSpan.FromSeconds(2));
                    RefreshGroupList();
                    // The list is re-enabled only on success. After either alert the overlay stays
                    // open so the name can be corrected.
                    Thelist.IsEnabled = true;
                    Thelist.Opacity = 1;
                }
                else if(nameExist)
                {
                    UserDiologs.Alert("group name already exist", "The name of the group you provided is already used",this,"Ok");
                }
                else
                {
                    UserDiologs.Alert("Invalid group name", "The name of the group you provided is not valid", this, "Ok");
                }
                
                
            }
            catch
            {
                // Any exception from the manager calls ends up here, and the overlay stays open.
                UserDiologs.Alert("Group not created", "The group could not be created, please try again", this, "Ok");
            }

        }

        private void Cancelbutton_Clicked(object sender, EventArgs e)
        {
            AddGroupFrame.IsVisible = false;
            Thelist.IsEnabled = true;
            Thelist.Opacity = 1;
        }



        private async void RenameSwipeItem_Invoked(object sender, EventArgs e)
        {
            var item = sender as SwipeItemView;
            var group = item.CommandParameter as FaveGroup;

            // Groups with sub-groups are treated as system groups and cannot be renamed.
            if(group.HasSubGroup)
            {
                UserDiologs.ToastNotification("Cannot rename a system group", TimeSpan.FromSeconds(2));
                return;
            }

          string input = await  UserDiologs.PromptMessage($"Renaming {group.GroupName}", "", "Enter new name", "Save");


            // The new name must be non-empty and contain no underscore. It is not trimmed, so a
            // name made only of spaces passes.
            if (input.Length > 0 && input.Contains("_") == false)
            {
                Core.Favourite.FavouriteManager.RenameGroup(group.GroupName, input);

                UserDiologs.ToastNotification("Name changed", TimeSpan.FromSeconds(2));
                RefreshGroupList();
            }
            else
            {
                UserDiologs.ToastNotification("Cannot rename, new name is invalid", TimeSpan.FromSeconds(3));
            }

        }

        private async void DeleteSwipeItem_Invoked(object sender, EventArgs e)
        {
            var item = sender as SwipeItemView;

            var group = item.CommandParameter as FaveGroup;

            if(group.HasSubGroup)
            {
                UserDiologs.ToastNotification("Cannot delete a system group", TimeSpan.FromSeconds(2));
                return;
            }

            // When only one custom group is left, deletion is refused, so at least one custom
            // group always remains.
            if(Core.Favourite.FavouriteManager.GetCustomGroups().Count ==1)
            {
                UserDiologs.ToastNotification("Cannot delete the default group", TimeSpan.FromSeconds(2));
                return;
            }

            string yes = "yes";
           
            string result = await UserDiologs.ActionSheet("Delete " + group.GroupName+"?", yes, "no");
            // Only the exact "yes" choice deletes the group. Any other result leaves it in place.
            if (result == yes)
            {
                Core.Favourite.FavouriteManager.RemoveGroup(group.GroupName);
                UserDiologs.ToastNotification(group.GroupName + " deleted", TimeSpan.FromSeconds(2));
                RefreshGroupList();
            }
        }
    }

}
