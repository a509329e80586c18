/*
 * A CarouselView subclass with an empty constructor and no added members.
 */
using Xamarin.Forms;

namespace Alnofen.Controls
{
    public class MyCarouselView:CarouselView
    {
        public MyCarouselView()
        {
        }
    }
}
