/*
 * Builds the two row templates for the page's hymn list. One is a group header: a tinted folder
 * icon beside the bound group name. The other is a song row: a selection checkbox beside a verse
 * label. Both use a grid laid out with "auto,*", with the icon or checkbox in column 0 and the
 * text in column 1. Song rows send taps and checkbox changes to this page's handlers, and take
 * their visibility, check state, text and colour from the bound item.
 */
using Alnofen.Controls;
using Alnofen.Helpers;
using Alnofen.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Alnofen.Views.PageViews
{
    public partial class HymnView : ContentPage
    {
        internal DataTemplate GroupTemplate()
        {
            // The factory runs once for each cell the list creates, so every header gets its own
            // icon, label and grid.
            return new DataTemplate(() =>
            {
                var cell = new ViewCell();
                var gridview = new Grid
                {
                    ColumnDefinitions = Ext_ColumnDefinitions.SetColumns("auto,*"),
                    Padding = new Thickness(0, 0, 0, 5),
                };
                var Grp = new ImageButton //Hymn folder icon
                {
                    Margin = 10,
                    Source = "folder",
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    BackgroundColor = Color.Transparent,
                };
                Grp.Effects.Add(new TintImagebuttonEffect());
                // Added without a position, so it goes to column 0, row 0.
                gridview.Children.Add(Grp);

                var Grpname = new Label // Name of the Header item / Group
                {
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = 10,
                };
                Grpname.SetBinding(Label.TextProperty, "GroupName"); // bind the property by property name

                gridview.Children.Add(Grpname, 1, 0);

                cell.View = gridview;
                return cell;
            });
        }
        /// <summary>
        /// Each song cell built here attaches its own tap recognizer and checkbox handler to this
        /// page, so one page instance receives events from all visible rows.
        /// </summary>
        internal DataTemplate SongTemplate() => new DataTemplate(() =>
            {
                var cell = new ViewCell();

                var gridview = new Grid
                {
                    ColumnDefinitions = Ext_ColumnDefinitions.SetColumns("auto,*"),
                    Margin = new Thickness(0, 5, 0, 5),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(0, 0, 0, 0),
                };
                var tap = new TapGestureRecognizer //tap to highlight, tap to remove highlight
                {
                    NumberOfTapsRequired = 1
                };
                tap.Tapped += HymnVerse_Tapped;
                gridview.GestureRecognizers.Add(tap);

                var Xcheckbox = new CheckBox // hymn select checkbox
                {
                    Margin = 10,
                    HorizontalOptions = LayoutOptions.Start,
                };
                Xcheckbox.SetBinding(CheckBox.IsVisibleProperty, "CheckVisibility");
                // The handler is attached before the two-way binding, so a check state pushed in
                // from the item's Checked value also raises this event, not only a user tap.
                Xcheckbox.CheckedChanged += SelectCheckbox_CheckedChanged;

                Xcheckbox.SetBinding(CheckBox.IsCheckedProperty, new Binding("Checked")
                {
                    Mode = BindingMode.TwoWay
                });
                gridview.Children.Add(Xcheckbox); //add the checkbox to the grid


                var para = new Label //Hymn Verse
                {
                    LineBreakMode = LineBreakMode.WordWrap,
                    LineHeight = 1.2,
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                };
                para.SetDynamicResource(VisualElement.StyleProperty, "LabelTextColor");// styles
                para.SetBinding(Label.TextProperty, "Paragraph"); // bind the property by property name
                // A bound TextColor takes precedence over a style setter, so Highlightcolor
                // decides the verse colour even if the LabelTextColor style also sets one.
                para.SetBinding(Label.TextColorProperty, "Highlightcolor");

                gridview.Children.Add(para, 1, 0);
                cell.View = gridview;
                return cell;
            });
    }
}
