/*
 * An Entry subclass with no members of its own.
 */
using Xamarin.Forms;

namespace Alnofen.Controls
{
    public class MyEntry:Entry
    {

    }
}
