/*
 * Subclasses Shell without adding any members, so it behaves as Shell.
 */
using Xamarin.Forms;

namespace Alnofen.Controls
{
    public class MyShell : Shell
    {
    }
}
