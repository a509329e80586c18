/*
 * Subclasses SearchBar without adding any members, so it behaves as SearchBar.
 */
using Xamarin.Forms;

namespace Alnofen.Controls
{
    public class MySearchBar : SearchBar
    {
    }
}
