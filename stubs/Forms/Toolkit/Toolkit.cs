// Stands in for Xamarin.CommunityToolkit's TabView/TabViewItem (xmlns http://xamarin.com/schemas/2020/toolkit) as
// TabManager.xaml uses them: a tab strip of items, each holding one view; the first tab is selected.
using System.Collections.Generic;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views
{
    public enum TabStripPlacement
    {
        Top,
        Bottom
    }

    public enum TabIndicatorPlacement
    {
        Top,
        Center,
        Bottom
    }

    /// <summary>
    /// Unlike the toolkit's TabView, this stub keeps no SelectedIndex, raises no SelectionChanged
    /// and draws no tab strip, so the properties below only store their values.
    /// </summary>
    [ContentProperty("TabItems")]
    public class TabView : ContentView
    {
        public static readonly BindableProperty TabStripPlacementProperty = BindableProperty.Create(nameof(TabStripPlacement), typeof(TabStripPlacement), typeof(TabView), TabStripPlacement.Bottom);
        public static readonly BindableProperty TabIndicatorPlacementProperty = BindableProperty.Create(nameof(TabIndicatorPlacement), typeof(TabIndicatorPlacement), typeof(TabView), TabIndicatorPlacement.Bottom);
        public static readonly BindableProperty TabIndicatorColorProperty = BindableProperty.Create(nameof(TabIndicatorColor), typeof(Color), typeof(TabView), Color.Default);
        public static readonly BindableProperty TabStripBorderColorProperty = BindableProperty.Create(nameof(TabStripBorderColor), typeof(Color), typeof(TabView), Color.Default);

        public TabView()
        {
            TabItems = new ElementCollection<TabViewItem>(this);
        }

        public IList<TabViewItem> TabItems { get; }

        public TabStripPlacement TabStripPlacement { get => (TabStripPlacement)GetValue(TabStripPlacementProperty); set => SetValue(TabStripPlacementProperty, value); }
        public TabIndicatorPlacement TabIndicatorPlacement { get => (TabIndicatorPlacement)GetValue(TabIndicatorPlacementProperty); set => SetValue(TabIndicatorPlacementProperty, value); }
        public Color TabIndicatorColor { get => (Color)GetValue(TabIndicatorColorProperty); set => SetValue(TabIndicatorColorProperty, value); }
        public Color TabStripBorderColor { get => (Color)GetValue(TabStripBorderColorProperty); set => SetValue(TabStripBorderColorProperty, value); }
    }

    public class TabViewItem : ContentView
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(TabViewItem), null);
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(TabViewItem), Color.Default);
        public static readonly BindableProperty TextColorSelectedProperty = BindableProperty.Create(nameof(TextColorSelected), typeof(Color), typeof(TabViewItem), Color.Default);
        public static readonly BindableProperty FontAttributesProperty = BindableProperty.Create(nameof(FontAttributes), typeof(FontAttributes), typeof(TabViewItem), FontAttributes.None);
        public static readonly BindableProperty TabWidthProperty = BindableProperty.Create(nameof(TabWidth), typeof(double), typeof(TabViewItem), -1.0);
        public static readonly BindableProperty BadgeBackgroundColorProperty = BindableProperty.Create(nameof(BadgeBackgroundColor), typeof(Color), typeof(TabViewItem), Color.Default);
        public static readonly BindableProperty BadgeBackgroundColorSelectedProperty = BindableProperty.Create(nameof(BadgeBackgroundColorSelected), typeof(Color), typeof(TabViewItem), Color.Default);
        public static readonly BindableProperty BadgeBorderColorSelectedProperty = BindableProperty.Create(nameof(BadgeBorderColorSelected), typeof(Color), typeof(TabViewItem), Color.Default);

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public Color TextColorSelected { get => (Color)GetValue(TextColorSelectedProperty); set => SetValue(TextColorSelectedProperty, value); }
        public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
        public double TabWidth { get => (double)GetValue(TabWidthProperty); set => SetValue(TabWidthProperty, value); }
        public Color BadgeBackgroundColor { get => (Color)GetValue(BadgeBackgroundColorProperty); set => SetValue(BadgeBackgroundColorProperty, value); }
        public Color BadgeBackgroundColorSelected { get => (Color)GetValue(BadgeBackgroundColorSelectedProperty); set => SetValue(BadgeBackgroundColorSelectedProperty, value); }
        public Color BadgeBorderColorSelected { get => (Color)GetValue(BadgeBorderColorSelectedProperty); set => SetValue(BadgeBorderColorSelectedProperty, value); }
    }
}
