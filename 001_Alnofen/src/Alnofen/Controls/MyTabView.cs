/*
 * Subclasses TabbedPage without adding any members, so it behaves as TabbedPage.
 */
using Xamarin.Forms;

namespace Alnofen.Controls
{
    public class MyTabView : TabbedPage
    {
    }
}
