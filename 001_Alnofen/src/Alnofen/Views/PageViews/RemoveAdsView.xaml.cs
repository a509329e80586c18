/*
 * Ad-removal page that only loads its XAML layout and applies the iPhone safe-area setting to
 * itself.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Alnofen.Views.PageViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RemoveAdsView : ContentPage
    {
        public RemoveAdsView()
        {
            InitializeComponent();

            this.SetIPhoneSafeArea();
        }
    }
}
