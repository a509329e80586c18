/*
 * Shows hymns in a list, reloads it from DataProxy when more information arrives and then raises
 * ListNumericCompleted, and opens the hymn view for a tapped item.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Alnofen.Models;
using Alnofen.Helper;
using Alnofen.Core.LocalData;


namespace Alnofen.Views.PageViews
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ListNumeric : ContentView
	{
		public static event EventHandler ListNumericCompleted;

		public ListNumeric()
		{
			InitializeComponent();
			DataProxy.InformationLoaded += DataProxy_InformationLoaded;
			UserDiologs.ShowLoading("loading...");
			LoadData();

			// This replaces the list LoadData just set, and it hides the loader only when more
			// than 15 hymns come back.
			var hymnList = DataProxy.GetHymnList();
			Thelist.ItemsSource = hymnList;

			if (hymnList.Count > 15)
			{
				UserDiologs.HideLoading();
			}
		}

		void DataProxy_InformationLoaded(object sender, EventArgs e)
		{
			LoadData();
			ListNumericCompleted?.Invoke(this, null);
		}

		void LoadData()
		{
			var hymnlist = DataProxy.GetNumericalHymns();
			Thelist.ItemsSource = hymnlist;

			// the loader will be better shown when data is not being loaded
			if (hymnlist.Count > 5)
			{
				UserDiologs.HideLoading();
			}
		}

		async void Thelist_ItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			if (e.SelectedItem != null)
			{
				Hymn song = (Hymn)e.SelectedItem;
				// Clearing the selection lets the same hymn be tapped again.
				Thelist.SelectedItem = null;
				// The session carries only the hymn's identifier, with Versenum -1 and empty
				// search fields, serialized to a string for the route.
				var session = JsonSerialize.Serialize(new SongItem
				{
					Identifier = song.Identifier,
					Versenum = -1,
					Search = "",
					Paragraph = "",
				});

				await AppShell.Goto(ShellRoutes.HymnViewlink, session, "SerializedSession");
			}
		}
	}
}
