/*
 * A content page titled "Login"; its constructor sets nothing else.
 */
using Xamarin.Forms;

namespace Alnofen.Views
{
    public class LoginPage : ContentPage
    {
        public LoginPage()
        {
            Title = "Login";
        }
    }
}
