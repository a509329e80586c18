/*
 * Declares static members of the partial HymnView page, so every instance shares one current
 * identifier and one interstitial ad count.
 */
#nullable enable
#pragma warning disable XF0002 // ListView (Xamarin.Forms) is obsolete: Use CollectionView instead. For more info see https://learn.microsoft.com/dotnet/maui/migration/listview-or-collectionview

using DIPS.Xamarin.UI.Controls.Sheet;
using Alnofen.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Alnofen.Views.PageViews;

public partial class HymnView : ContentPage
{
    /// <summary>
    /// A public mutable static field, so any code may reassign it; it starts as "1", not null or
    /// empty.
    /// </summary>
    public static string CurrentIdentifier = "1";
    /// <summary>
    /// A private auto-property starting at 0 with no checks on the values it is set to.
    /// </summary>
    static long InterstitialAdCount { set; get; }
}
#pragma warning restore XF0002 // ListView (Xamarin.Forms) is obsolete: Use CollectionView instead. For more info see https://learn.microsoft.com/dotnet/maui/migration/listview-or-collectionview
