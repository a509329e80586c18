/*
 * Turns text and a background into image files. Each public overload normalizes a hex color, falls
 * back to black when parsing fails, and calls DesignImage. DesignImage resolves a path in private
 * internal storage and hands the drawing to CreateImage, reporting any drawing failure as an empty
 * path. LoadImages runs the showSlogan overload once per ImageModel without a slogan and collects
 * the paths that succeeded. The work runs synchronously, and Task.FromResult only wraps the
 * finished path.
 */
using Alnofen.Models;
using SkiaSharp;
using Xamarin.Essentials;
using Xamarin.Forms;
using Alnofen.Services;
using Alnofen.Helper;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Alnofen.Core.ImageSnap
{
    public class Images
    {

        public async Task<List<string>> LoadImages(ImageModel[] images, float fontsize = 40, string FontFamilyName = "Arial")
        {
            List<string> pathlist = new List<string>();
            foreach (var image in images)
            {

                // The file name comes from the current hour, minute, second and millisecond with
                // no extension, e.g. 14:05:09.123 gives AlnofenSelraDexTemp140509123.
                var temppath = "AlnofenSelraDexTemp" + DateTime.Now.ToString("HH") + DateTime.Now.ToString("mm") + DateTime.Now.ToString("ss") + DateTime.Now.ToString("fff");


                var path = await LoadImage(image.BackgroundImage, image.Paragraph, image.LogoImage, image.ColorHex, false, FontFamilyName, temppath, fontsize);


                // Failed images return an empty path and are left out, so the result can be
                // shorter than the input array.
                if (path != "" && path != null)
                {
                    pathlist.Add(path);
                }
            }
            return pathlist;
        }
        /// <summary>
        /// This overload always shows the slogan, with the default title and handle from
        /// DesignImage.
        /// </summary>
        public Task<string> LoadImage(string imageValue, string text, string logoimage, string Hex, string FontFamilyName = "Arial", string suggestAName = "TempArtOutputImage.png", float fontSize = 40)
        {
            // A missing '#' is added so a value like FFFFFF parses as white; any string
            // SKColor.TryParse rejects gives black text.
            if (!Hex.Contains('#'))
            {
                Hex = "#" + Hex;
            }
            if (SKColor.TryParse(Hex, out SKColor color))
            {

                return Task.FromResult(DesignImage(suggestAName, imageValue, text, color, logoimage, true, FontFamilyName: FontFamilyName, fontSize: fontSize));
            }
            else
            {

                return Task.FromResult(DesignImage(suggestAName, imageValue, text, SKColors.Black, logoimage, true, FontFamilyName: FontFamilyName, fontSize: fontSize));

            }
        }

        public Task<string> LoadImage(string imageValue, string text, string logoimage, string Hex, bool showSlogan, string FontFamilyName = "Arial", string suggestAName = "TempArtOutputImage.png", float fontSize = 40)
        {
            if (!Hex.Contains('#'))
            {
                Hex = "#" + Hex;
            }
            if (SKColor.TryParse(Hex, out SKColor color))
            {

                return Task.FromResult(DesignImage(suggestAName, imageValue, text, color, logoimage, showSlogan, FontFamilyName: FontFamilyName, fontSize: fontSize));
            }
            else
            {

                return Task.FromResult(DesignImage(suggestAName, imageValue, text, SKColors.Black, logoimage, showSlogan, FontFamilyName: FontFamilyName, fontSize: fontSize));

            }
        }
        /// <summary>
        /// Only this overload passes a custom title and handle through to the drawing.
        /// </summary>
        public Task<string> LoadImage(string imageValue, string text, string logoimage, string Hex, bool ShowSlogan, string title, string handle, string FontFamilyName = "Arial", string suggestAName = "TempArtOutputImage.png", float fontSize = 40)
        {
            if (!Hex.Contains('#'))
            {
                Hex = "#" + Hex;
            }
            if (SKColor.TryParse(Hex, out SKColor color))
            {

                return Task.FromResult(DesignImage(suggestAName, imageValue, text, color, logoimage, ShowSlogan, title, handle, FontFamilyName, fontSize));
            }
            else
            {

                return Task.FromResult(DesignImage(suggestAName, imageValue, text, SKColors.Black, logoimage, ShowSlogan, title, handle, FontFamilyName, fontSize));

            }
        }
        /// <summary>  
        /// Designs the image
        /// </summary>  
        /// <param name="textToWrite">The text to write.</param>  
        /// <param name="backgroundImagePath">The background image path.</param>  
        /// <param name="filename">The filename.</param>  
        /// <param name="textColor">The color of the text.</param>    
        private string DesignImage(string filename, string backgroundImagePath, string textToWrite, SKColor textColor, string LogoImage, bool showSlogan, string Title = "Alnofen Tsa Sione - SelraDex", string Handle = "@SelraDex", string FontFamilyName = "arial", float fontSize = 40)
        {
            Debug.Print($"Making Image");
            // The path is resolved before drawing, so CreateImage writes straight to it and the
            // same string is returned on success; any exception from drawing yields an empty
            // string instead.
            var path = DependencyService.Get<IStorage>().PrivateInternalFilePath(filename);
            try
            {

                var bmp = new CreateImage();
                bmp.Create(backgroundImagePath, textToWrite, path, textColor, LogoImage, showSlogan, Title, Handle, fontsize: fontSize, FontFamilyName: FontFamilyName);

            }
            catch (Exception ex)
            {

                Debug.Print("Couldnt make image" + ex.Message);


                return "";
                
            }
           
            Debug.Print($"Making Image Complete");
            return path;
        }
   



       


    }


}
