/*
 * Builds the modal hymn page in code: a root grid holds a header, a lyrics list with overlaid
 * navigation and hidden group panels, and a banner ad.
 */
using System.ComponentModel;
using DIPS.Xamarin.UI.Controls.Modality;
using DIPS.Xamarin.UI.Controls.Sheet;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Alnofen.Views.PageViews
{
    public partial class HymnView : ContentPage, INotifyPropertyChanged
    {
        private void InitializeComponent()
        {
            this.SetValue(Shell.PresentationModeProperty, PresentationMode.Modal);

            var modality = new ModalityLayout();

            SheetController = new SheetBehavior();
            SheetController.SetValue(SheetBehavior.IsOpenProperty, false);
            SheetController.SetBinding(SheetBehavior.BindingContextFactoryProperty, new Binding("SheetViewModelFactory"));
            SheetController.SetValue(SheetBehavior.IsDraggableProperty, true);
            SheetController.SetValue(SheetBehavior.MinPositionProperty, 0.15);
            ((IDynamicResourceHandler)SheetController).SetDynamicResource(SheetBehavior.BackgroundColorProperty, "MyBackgroundColor");
            SheetController.SetValue(SheetBehavior.MaxPositionProperty, 0.8);
            SheetController.SetValue(SheetBehavior.PositionProperty, 0.25);
            SheetController.SetValue(SheetBehavior.ShouldAutoCloseProperty, true);
            SheetController.SetValue(SheetBehavior.AlignmentProperty, DIPS.Xamarin.UI.Controls.Sheet.AlignmentOptions.Bottom);

            var sheetTemplateLoader = new SheetTemplateLoader { root = this };
            var sheetTemplate = new DataTemplate(sheetTemplateLoader.LoadDataTemplate);
            sheetTemplateLoader.parentValues = new object[] { sheetTemplate, SheetController, modality, this };
            SheetController.SetValue(SheetBehavior.SheetContentTemplateProperty, sheetTemplate);
            modality.Behaviors.Add(SheetController);

            var rootGrid = new Grid();
            rootGrid.SetDynamicResource(VisualElement.StyleProperty, "GridBackgroundColor");
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            // Header with back button, hymn number, title, author and likes
            var headerFrame = new Frame();
            headerFrame.HasShadow = true;
            headerFrame.Padding = PlatformThickness(new Thickness(5, 10, 10, 10), new Thickness(0, 20, 5, 15));
            headerFrame.Margin = PlatformThickness(new Thickness(-10, 0, -10, 0), new Thickness(0, -5, 0, 0));

            var headerGrid = new Grid();
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            headerGrid.Margin = new Thickness(5, 0, 0, 0);
            headerGrid.VerticalOptions = LayoutOptions.Center;

            BackBtnn = new ImageButton();
            BackBtnn.Source = "baseline_arrow_back_black_18";
            BackBtnn.Scale = 1.3;
            BackBtnn.Margin = new Thickness(10, 0, 0, 0);
            BackBtnn.VerticalOptions = LayoutOptions.Center;
            BackBtnn.BackgroundColor = Color.Transparent;
            BackBtnn.Clicked += BackBtnn_Clicked;
            BackBtnn.Effects.Add(new Alnofen.Controls.TintImagebuttonEffect());
            headerGrid.Children.Add(BackBtnn);

            var detailGrid = new Grid();
            Grid.SetColumn(detailGrid, 1);
            detailGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            detailGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            detailGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var numberFrame = new Frame();
            numberFrame.Margin = new Thickness(5, 0, 5, 0);
            numberFrame.Padding = new Thickness(0);
            numberFrame.HorizontalOptions = LayoutOptions.Start;
            numberFrame.VerticalOptions = LayoutOptions.Center;
            numberFrame.HeightRequest = 30;
            numberFrame.WidthRequest = 30;
            numberFrame.CornerRadius = 10;
            numberFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, "UnselectedColorKey");

            songNum = new Label();
            songNum.Text = "25";
            songNum.HorizontalOptions = LayoutOptions.Center;
            songNum.VerticalOptions = LayoutOptions.Center;
            songNum.SetDynamicResource(Label.TextColorProperty, "SelectedColorKey");
            songNum.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label));
            songNum.FontAttributes = FontAttributes.Bold;
            numberFrame.Content = songNum;
            detailGrid.Children.Add(numberFrame);

            var titleStack = new StackLayout();
            titleStack.Orientation = StackOrientation.Vertical;
            titleStack.HorizontalOptions = LayoutOptions.FillAndExpand;
            titleStack.Padding = new Thickness(0);
            titleStack.Spacing = 0;
            titleStack.VerticalOptions = LayoutOptions.Center;
            Grid.SetColumn(titleStack, 1);

            HymnTitle = new Label();
            HymnTitle.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            HymnTitle.Margin = new Thickness(0);
            HymnTitle.HorizontalOptions = LayoutOptions.Start;
            HymnTitle.FontAttributes = FontAttributes.Bold;
            titleStack.Children.Add(HymnTitle);

            Author = new Label();
            Author.Margin = new Thickness(0);
            Author.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label));
            Author.HorizontalOptions = LayoutOptions.Start;
            titleStack.Children.Add(Author);
            detailGrid.Children.Add(titleStack);

            var loveStack = new StackLayout();
            Grid.SetColumn(loveStack, 2);
            loveStack.Margin = new Thickness(0, 0, 5, 0);
            loveStack.Orientation = StackOrientation.Horizontal;
            loveStack.VerticalOptions = LayoutOptions.FillAndExpand;
            loveStack.HorizontalOptions = LayoutOptions.EndAndExpand;

            var tgr = new TapGestureRecognizer();
            tgr.Tapped += LoveButton_Clicked;
            loveStack.GestureRecognizers.Add(tgr);

            LoveButton = new ImageButton();
            LoveButton.Source = "twotone_favorite_border_black_18";
            LoveButton.Clicked += LoveButton_Clicked;
            LoveButton.VerticalOptions = LayoutOptions.Center;
            LoveButton.BackgroundColor = Color.Transparent;
            LoveButton.Effects.Add(new Alnofen.Controls.TintImagebuttonEffect());
            loveStack.Children.Add(LoveButton);

            LoveLabel = new Label();
            LoveLabel.Text = "206";
            LoveLabel.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            LoveLabel.VerticalOptions = LayoutOptions.Center;
            LoveLabel.FontAttributes = FontAttributes.Bold;
            loveStack.Children.Add(LoveLabel);
            detailGrid.Children.Add(loveStack);

            headerGrid.Children.Add(detailGrid);
            headerFrame.Content = headerGrid;
            rootGrid.Children.Add(headerFrame);

            // Lyrics
            SongView = new ListView();
            Grid.SetRow(SongView, 1);
            SongView.Margin = new Thickness(0, 30, 0, 0);
            SongView.BackgroundColor = Color.Transparent;
            SongView.VerticalOptions = LayoutOptions.CenterAndExpand;
            SongView.ItemTapped += SongView_ItemTapped;
            SongView.SeparatorColor = Color.Transparent;
            SongView.HasUnevenRows = true;

            var songTemplateLoader = new SongTemplateLoader { root = this };
            var songTemplate = new DataTemplate(songTemplateLoader.LoadDataTemplate);
            songTemplateLoader.parentValues = new object[] { songTemplate, SongView, rootGrid, modality, this };
            SongView.ItemTemplate = songTemplate;
            rootGrid.Children.Add(SongView);

            // Previous / next buttons
            var navigationGrid = new Grid();
            navigationGrid.HorizontalOptions = LayoutOptions.FillAndExpand;
            navigationGrid.VerticalOptions = LayoutOptions.End;
            navigationGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            navigationGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            navigationGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            navigationGrid.BackgroundColor = Color.Transparent;
            Grid.SetRow(navigationGrid, 1);

            LeftButtn = new ImageButton();
            LeftButtn.Margin = new Thickness(10);
            LeftButtn.Clicked += LeftButtn_Clicked;
            LeftButtn.BackgroundColor = Color.FromHex("#bdbdbd");
            LeftButtn.CornerRadius = 20;
            LeftButtn.Padding = new Thickness(10);
            LeftButtn.Source = "twotone_arrow_back_ios_black_18";
            LeftButtn.HorizontalOptions = LayoutOptions.Center;
            LeftButtn.VerticalOptions = LayoutOptions.Center;
            navigationGrid.Children.Add(LeftButtn);

            RightButton = new ImageButton();
            RightButton.Margin = new Thickness(10);
            RightButton.Padding = new Thickness(10);
            RightButton.CornerRadius = 20;
            RightButton.Clicked += RightButton_Clicked;
            RightButton.BackgroundColor = Color.FromHex("#bdbdbd");
            RightButton.Source = "twotone_arrow_forward_ios_black_18";
            RightButton.HorizontalOptions = LayoutOptions.Center;
            RightButton.VerticalOptions = LayoutOptions.Center;
            Grid.SetColumn(RightButton, 2);
            navigationGrid.Children.Add(RightButton);
            rootGrid.Children.Add(navigationGrid);

            // Save to group panel
            FrameSaveHymn = new Frame();
            Grid.SetRow(FrameSaveHymn, 1);
            FrameSaveHymn.HeightRequest = 250;
            FrameSaveHymn.HasShadow = true;
            FrameSaveHymn.IsVisible = false;
            FrameSaveHymn.Padding = new Thickness(10);
            FrameSaveHymn.CornerRadius = 20;
            FrameSaveHymn.BorderColor = Color.LightGray;
            FrameSaveHymn.Margin = new Thickness(0, 0, 0, -20);
            FrameSaveHymn.VerticalOptions = LayoutOptions.End;

            var saveContentGrid = new Grid();
            saveContentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            saveContentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var saveTitle = new Label();
            saveTitle.Text = "SAVE TO GROUP";
            saveTitle.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            saveTitle.Margin = new Thickness(10, 0, 0, 0);
            saveTitle.HorizontalOptions = LayoutOptions.Start;
            saveTitle.FontAttributes = FontAttributes.Bold;
            saveContentGrid.Children.Add(saveTitle);

            Thelist = new ListView();
            Thelist.Margin = new Thickness(10, 10, 0, 10);
            Grid.SetRow(Thelist, 1);
            Thelist.SetDynamicResource(VisualElement.StyleProperty, "ListViewBackgroundColor");
            Thelist.HorizontalOptions = LayoutOptions.Center;
            Thelist.VerticalOptions = LayoutOptions.FillAndExpand;
            Thelist.SeparatorColor = Color.Transparent;
            Thelist.HasUnevenRows = true;
            Thelist.ItemSelected += Thelist_ItemSelected;

            var groupHeaderGrid = new Grid();
            groupHeaderGrid.Margin = new Thickness(5, 0, 0, 0);
            groupHeaderGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            groupHeaderGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            groupHeaderGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            groupHeaderGrid.HorizontalOptions = LayoutOptions.FillAndExpand;

            var headerFolderImage = new ImageButton();
            headerFolderImage.Margin = new Thickness(5, 0, 10, 0);
            headerFolderImage.HorizontalOptions = LayoutOptions.Center;
            headerFolderImage.VerticalOptions = LayoutOptions.Center;
            headerFolderImage.BackgroundColor = Color.Transparent;
            headerFolderImage.Source = "folder";
            headerFolderImage.Effects.Add(new Alnofen.Controls.TintImagebuttonEffect());
            groupHeaderGrid.Children.Add(headerFolderImage);

            var addGroupLabel = new Label();
            addGroupLabel.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            addGroupLabel.HorizontalOptions = LayoutOptions.Start;
            addGroupLabel.VerticalOptions = LayoutOptions.Center;
            Grid.SetColumn(addGroupLabel, 1);
            addGroupLabel.Text = "Add Group";
            addGroupLabel.Margin = new Thickness(10);
            groupHeaderGrid.Children.Add(addGroupLabel);

            AddGroupButton = new Button();
            AddGroupButton.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Button));
            AddGroupButton.SetDynamicResource(Button.TextColorProperty, "MyForegroundColor");
            AddGroupButton.TextTransform = TextTransform.None;
            AddGroupButton.Clicked += AddGroupButton_Clicked;
            Grid.SetColumn(AddGroupButton, 2);
            AddGroupButton.VerticalOptions = LayoutOptions.Center;
            AddGroupButton.BackgroundColor = Color.Transparent;
            AddGroupButton.Margin = new Thickness(5);
            AddGroupButton.HorizontalOptions = LayoutOptions.Center;
            AddGroupButton.Text = "+";
            groupHeaderGrid.Children.Add(AddGroupButton);

            Thelist.Header = groupHeaderGrid;

            var groupTemplateLoader = new GroupTemplateLoader { root = this };
            var groupTemplate = new DataTemplate(groupTemplateLoader.LoadDataTemplate);
            groupTemplateLoader.parentValues = new object[] { groupTemplate, Thelist, saveContentGrid, FrameSaveHymn, rootGrid, modality, this };
            Thelist.ItemTemplate = groupTemplate;

            saveContentGrid.Children.Add(Thelist);
            FrameSaveHymn.Content = saveContentGrid;
            rootGrid.Children.Add(FrameSaveHymn);

            // New group panel
            FrameGroupAdder = new Frame();
            Grid.SetRow(FrameGroupAdder, 1);
            FrameGroupAdder.IsVisible = false;
            FrameGroupAdder.Padding = new Thickness(10);
            FrameGroupAdder.BorderColor = Color.LightGray;
            FrameGroupAdder.CornerRadius = 20;
            FrameGroupAdder.Margin = new Thickness(0, 0, 0, -20);
            FrameGroupAdder.HasShadow = true;
            FrameGroupAdder.VerticalOptions = LayoutOptions.End;

            var groupAddGrid = new Grid();
            groupAddGrid.Margin = new Thickness(0, 0, 0, 10);
            groupAddGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            groupAddGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            groupAddGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var groupTitleStack = new StackLayout();
            groupTitleStack.HorizontalOptions = LayoutOptions.FillAndExpand;

            var groupTitle = new Label();
            groupTitle.Text = "Add Group";
            groupTitle.FontAttributes = FontAttributes.Bold;
            groupTitleStack.Children.Add(groupTitle);
            groupAddGrid.Children.Add(groupTitleStack);

            var groupEntryStack = new StackLayout();
            Grid.SetRow(groupEntryStack, 1);
            groupEntryStack.HorizontalOptions = LayoutOptions.FillAndExpand;
            groupEntryStack.Orientation = StackOrientation.Horizontal;

            var groupFolderImage = new ImageButton();
            groupFolderImage.HorizontalOptions = LayoutOptions.Start;
            groupFolderImage.VerticalOptions = LayoutOptions.Center;
            groupFolderImage.Margin = new Thickness(0, 0, 10, 0);
            groupFolderImage.BackgroundColor = Color.Transparent;
            groupFolderImage.Source = "folder";
            groupFolderImage.Effects.Add(new Alnofen.Controls.TintImagebuttonEffect());
            groupEntryStack.Children.Add(groupFolderImage);

            GroupNameEntry = new Entry();
            GroupNameEntry.Placeholder = "Enter Name";
            GroupNameEntry.SetDynamicResource(Entry.TextColorProperty, "MyForegroundColor");
            GroupNameEntry.PlaceholderColor = Color.Gray;
            GroupNameEntry.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Entry));
            GroupNameEntry.HorizontalOptions = LayoutOptions.FillAndExpand;
            groupEntryStack.Children.Add(GroupNameEntry);
            groupAddGrid.Children.Add(groupEntryStack);

            var saveAndCancelStack = new StackLayout();
            Grid.SetRow(saveAndCancelStack, 2);
            saveAndCancelStack.Orientation = StackOrientation.Horizontal;
            saveAndCancelStack.HorizontalOptions = LayoutOptions.End;

            Cancelbutton = new Button();
            Cancelbutton.Text = "Cancel";
            Cancelbutton.Margin = new Thickness(0);
            Cancelbutton.SetDynamicResource(Button.TextColorProperty, "SelectedColorKey");
            Cancelbutton.SetDynamicResource(VisualElement.BackgroundColorProperty, "UnselectedColorKey");
            Cancelbutton.VerticalOptions = LayoutOptions.Center;
            Cancelbutton.Padding = new Thickness(0);
            Cancelbutton.Clicked += Cancelbutton_Clicked;
            Cancelbutton.HorizontalOptions = LayoutOptions.End;
            Cancelbutton.TextTransform = TextTransform.None;
            saveAndCancelStack.Children.Add(Cancelbutton);

            SaveBttn = new Button();
            SaveBttn.Text = "Save";
            SaveBttn.SetDynamicResource(Button.TextColorProperty, "SelectedColorKey");
            SaveBttn.SetDynamicResource(VisualElement.BackgroundColorProperty, "UnselectedColorKey");
            SaveBttn.Padding = new Thickness(0);
            SaveBttn.VerticalOptions = LayoutOptions.Center;
            SaveBttn.Clicked += SaveBttn_Clicked;
            SaveBttn.Margin = new Thickness(0);
            SaveBttn.HorizontalOptions = LayoutOptions.End;
            SaveBttn.TextTransform = TextTransform.None;
            saveAndCancelStack.Children.Add(SaveBttn);
            groupAddGrid.Children.Add(saveAndCancelStack);

            FrameGroupAdder.Content = groupAddGrid;
            rootGrid.Children.Add(FrameGroupAdder);

            BannerAd = new Alnofen.Controls.AdBanner();
            Grid.SetRow(BannerAd, 2);
            BannerAd.SetValue(Alnofen.Controls.AdBanner.AdUnitIdProperty, StaticValues.BANNER_AD_ID);
            rootGrid.Children.Add(BannerAd);

            modality.SetValue(ModalityLayout.MainContentProperty, rootGrid);

            this.SetValue(ContentPage.ContentProperty, modality);
        }

        private static Thickness PlatformThickness(Thickness iOS, Thickness android)
        {
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    return iOS;
                case Device.Android:
                    return android;
                // Any platform other than iOS or Android gets a zero thickness.
                default:
                    return default(Thickness);
            }
        }
    }
}
