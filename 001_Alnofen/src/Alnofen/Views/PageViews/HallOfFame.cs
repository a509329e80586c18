/*
 * A page titled "Hall of Thanks", with no content set.
 */
using Xamarin.Forms;

namespace Alnofen.Views.PageViews
{
    public class HallOfFame : ContentPage
    {
        public HallOfFame()
        {
            Title = "Hall of Thanks";
        }
    }
}
