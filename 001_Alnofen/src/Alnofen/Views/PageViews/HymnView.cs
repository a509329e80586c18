/*
 * Six click handlers each send the hymn's selected verses to the image editor on a different
 * artboard background. Each one raises the page's GoingToImageEditor flag, builds an ImageModel
 * with the background, a logo, a title taken from the song number, the selected verses and a text
 * color, and then serializes it to JSON. The JSON string goes to AppShell.Goto with the
 * ImageViewlink route, using "SerializedSession" as its parameter name. Artboards 4 to 7 pair a
 * white logo with white text, and artboards 8 and 9 pair a black logo with black text.
 */
using Alnofen.Helper;
using Alnofen.Models;
using System;
using Xamarin.Forms;

namespace Alnofen.Views.PageViews
{
    public partial class HymnView : ContentPage
    {
        private async void Art4_Clicked(object sender, EventArgs e)
        {
            // The flag is set before the await, so it is already true while the navigation is
            // still running.
            GoingToImageEditor = true;
            // Title becomes "Sefela " plus the song number, so a label of "12" gives "Sefela 12".
            // A null label text gives just "Sefela ".
            ImageModel imageModel = new()
            {
                BackgroundImage = Core.ImageSnap.backgroundImages.Artboard4.Value,
                LogoImage = Core.ImageSnap.LogoImages.WhiteLogo.Value,
                AuthorInfo = "",
                Title = "Sefela " + songNum.Text,
                Paragraph = SelectedVerses,
                ColorHex = Color.White.ToHex().Remove(0,1)
            };
            // The model reaches the image page only as a serialized string, so that page has to
            // deserialize it under the same parameter name.
            await AppShell.Goto(ShellRoutes.ImageViewlink, JsonSerialize.Serialize(input: imageModel), nameof(SerializedSession));
        }

        private async void Art5_Clicked(object sender, EventArgs e)
        {
            GoingToImageEditor = true;
            // Apart from the background, this model is the same as the one in Art4_Clicked.
            ImageModel imageModel = new()
            {
                BackgroundImage = Core.ImageSnap.backgroundImages.Artboard5.Value,
                LogoImage = Core.ImageSnap.LogoImages.WhiteLogo.Value,
                AuthorInfo ="",
                Title = "Sefela " + songNum.Text,
                Paragraph = SelectedVerses,
                ColorHex = Color.White.ToHex().Remove(0, 1)
            };
            await AppShell.Goto(ShellRoutes.ImageViewlink, JsonSerialize.Serialize(input: imageModel), nameof(SerializedSession));
        }

        private async void Art6_Clicked(object sender, EventArgs e)
        {
            GoingToImageEditor = true;
            // ColorHex drops the leading '#' from Xamarin's "#AARRGGBB" form, so white gives
            // "FFFFFFFF".
            ImageModel imageModel = new()
            {
                BackgroundImage = Core.ImageSnap.backgroundImages.Artboard6.Value,
                LogoImage = Core.ImageSnap.LogoImages.WhiteLogo.Value,
                AuthorInfo ="",
                Title = "Sefela " + songNum.Text,
                Paragraph = SelectedVerses,
                ColorHex = Color.White.ToHex().Remove(0, 1)
            };
            await AppShell.Goto(ShellRoutes.ImageViewlink, JsonSerialize.Serialize(input: imageModel), nameof(SerializedSession));
        }

        private async void Art7_Clicked(object sender, EventArgs e)
        {
            GoingToImageEditor = true;
            // Artboard 7 is the last of the four backgrounds that use the white logo and white
            // text.
            ImageModel imageModel = new()
            {
                BackgroundImage = Core.ImageSnap.backgroundImages.Artboard7.Value,
                LogoImage = Core.ImageSnap.LogoImages.WhiteLogo.Value,
                AuthorInfo = "",
                Title = "Sefela "+ songNum.Text,
                Paragraph = SelectedVerses,
                ColorHex = Color.White.ToHex().Remove(0, 1)
            };
            await AppShell.Goto(ShellRoutes.ImageViewlink, JsonSerialize.Serialize(input: imageModel), nameof(SerializedSession));
        }

        private async void Art8_Clicked(object sender, EventArgs e)
        {
            GoingToImageEditor = true;
            // Black text matches the black logo: "#FF000000" becomes "FF000000" once the '#' is
            // removed.
            ImageModel imageModel = new()
            {
                BackgroundImage = Core.ImageSnap.backgroundImages.Artboard8.Value,
                LogoImage = Core.ImageSnap.LogoImages.BlackLogo.Value,
                AuthorInfo ="",
                Title = "Sefela " + songNum.Text,
                Paragraph = SelectedVerses,
                ColorHex = Color.Black.ToHex().Remove(0, 1)
            };
            await AppShell.Goto(ShellRoutes.ImageViewlink, JsonSerialize.Serialize(input: imageModel), nameof(SerializedSession));
        }

        private async void Art9_Clicked(object sender, EventArgs e)
        {
            GoingToImageEditor = true;
            ImageModel imageModel = new()
            {
                BackgroundImage = Core.ImageSnap.backgroundImages.Artboard9.Value,
                LogoImage = Core.ImageSnap.LogoImages.BlackLogo.Value,
                AuthorInfo = "",
                Title = "Sefela " + songNum.Text,
                Paragraph = SelectedVerses,
                ColorHex = Color.Black.ToHex().Remove(0, 1)
            };
            // Any exception from this await in an async void handler is raised on the UI context
            // rather than returned to a caller.
            await AppShell.Goto(ShellRoutes.ImageViewlink, JsonSerialize.Serialize(input: imageModel), nameof(SerializedSession));
        }
    }
}
