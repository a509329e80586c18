/*
 * Renders a shareable picture. It loads a background bitmap through IStorage and measures the
 * title, handle and text lines. If the text does not fit within the margins, it enlarges the
 * background while keeping its aspect ratio. It then draws a logo, title and handle when
 * ShowSlogan is set, followed by centered text lines and the date in the lower right corner. The
 * result is encoded as JPEG at quality 100 to the output path. Sizes are estimated as character
 * count times average character width, reduced on iOS. Every Skia object made in Create is
 * released at its end.
 */
using System;
using System.Linq;
using SkiaSharp;
using Xamarin.Forms;
using  Alnofen.Services;
using Alnofen.Helper;
using Xamarin.Essentials;
using Alnofen.Models;
using System.IO;
using System.Reflection;

namespace Alnofen.Core.ImageSnap
{
    public class CreateImage
    {

        // this function counts the chars of the longest line and returns
        // its width along with the height of all the lines
        private Point GetTextDimensions(string[] lines, float textSpacing, float characterWidth)
        {
            Point size;
            size.x = 0;
            size.y = 0;

            float longestLineSize = 0;
            foreach (var textLine in lines)
            {
                line line2 = new line(textLine);
                float len = line2.GetNumberOfChars() * characterWidth;

                if (len > longestLineSize)
                {
                    longestLineSize = len;
                }
            }
            // For example, four lines with a longest line of 30 characters, spacing 50 and average
            // width 20 give (600, 200), or (120, 200) on iOS; an empty array gives (0, 0).
            size.y = lines.Length * textSpacing;
            // For IOS since it uses a different spacing criteria than Android and Windows
            // the character width caluculation was yeilding a very large array length on ios
            // so this attempts to adjust that diff.
            if ((DeviceInfo.Platform == DevicePlatform.iOS) && longestLineSize > 0)
            {
                longestLineSize = longestLineSize / 5;
            }

            size.x = longestLineSize;

            return size;
        }

        // this function counts the number of chars of the longest line then returns
        // this number along with the number of lines
        private Point GetTextRect(string[] lines)
        {
            Point size;
            size.x = 0;
            size.y = 0;

            int longestLineSize = 0;
            foreach (var textLine in lines)
            {
                line line2 = new line(textLine);
                int len = line2.GetNumberOfChars();

                if (len > longestLineSize)
                {
                    longestLineSize = len;
                }
            }
            // For IOS since it uses a different spacing criteria than Android and Windows
            // the character width caluculation was yeilding a very large array length on ios
            // so this attempts to adjust that diff.
            if ((DeviceInfo.Platform == DevicePlatform.iOS) && longestLineSize > 0)
            {
                // This is integer division, so a longest line of 12 characters becomes 2 on iOS.
                longestLineSize = longestLineSize / 5;
            }

            size.x = longestLineSize;
            size.y = lines.Length;

            return size;
        }
        public void Create(string imageFile, string TextToWrite, string outputImageFile, SKColor textColor, string logoImage, bool ShowSlogan, string MyTitle, string Myhandle, string FontFamilyName = "Arial", float fontsize = 40)
        {
            Debug.Print($"Inside Image create");
            float headertextsize = fontsize;

            // With the default size 40 the title is 50 and the handle 20.
            float titletextsize = headertextsize * 1.25f;
            float handlesize = headertextsize / 2;

            // Setup our paint stucture for text size, font, etc
            SKTypeface sktypeface = SKTypeface.FromFamilyName(FontFamilyName, SKFontStyleWeight.Normal, SKFontStyleWidth.Normal, SKFontStyleSlant.Upright);
            SKPaint TextPaint = new SKPaint { Typeface = sktypeface, TextSize = headertextsize, IsAntialias = true, Color = textColor };

            SKTypeface sktypeface2 = SKTypeface.FromFamilyName(FontFamilyName, SKFontStyleWeight.Light, SKFontStyleWidth.Normal, SKFontStyleSlant.Upright);
            SKPaint HandlePaint = new SKPaint { Typeface = sktypeface2, TextSize = handlesize, IsAntialias = true, Color = textColor };

            SKTypeface sktypeface3 = SKTypeface.FromFamilyName(FontFamilyName, SKFontStyleWeight.Bold, SKFontStyleWidth.Normal, SKFontStyleSlant.Upright);
            SKPaint TitlePaint = new SKPaint { Typeface = sktypeface3, TextSize = titletextsize, IsAntialias = true, Color = textColor };

            // "cursive" scales all three paints by 1.5 (60, 75 and 30 for size 40) and "casual" by
            // 1.2. Only the paints change; headertextsize and titletextsize keep the unscaled
            // values used later for spacing and the date position.
            if (FontFamilyName == "cursive")
            {
                TextPaint.TextSize = 1.5f * TextPaint.TextSize;
                TitlePaint.TextSize = 1.5f * TitlePaint.TextSize;
                HandlePaint.TextSize = 1.5f * HandlePaint.TextSize;
            }
            else if (FontFamilyName == "casual")
            {
                TextPaint.TextSize = 1.2f * TextPaint.TextSize;
                TitlePaint.TextSize = 1.2f * TitlePaint.TextSize;
                HandlePaint.TextSize = 1.2f * HandlePaint.TextSize;
            }


            // Lines are split on '\n' only, so a trailing '\r' stays until the per-line Trim while
            // drawing. Blank lines still take a row in the measured height.
            string[] TextLines = TextToWrite.Split('\n');

            //Lets get lines that have text 
            int TextLineCount = 0;

            foreach (var textLine in TextLines)
            {
                line line2 = new line(textLine);
                if (!line2.isEmpty())
                {
                    TextLineCount += 1;
                }
            }
         

            // Get the formatted size dimensions of the text using spacing and lineheight
            Point TextContentDims;
            // Width and height come from the estimate, while the title's horizontal position later
            // uses the measured titleWidth.
            TextContentDims = GetTextDimensions(TextLines, TextPaint.FontSpacing, TextPaint.FontMetrics.AverageCharacterWidth);

            string TitleText = MyTitle;
            line line1 = new line(TitleText);
            float titleWidth = TitlePaint.MeasureText(TitleText);

            Point TitleDims;
            // Without the slogan, title and handle are measured as empty arrays, so they add
            // nothing to the height or width.
            if (ShowSlogan)
            {
                TitleDims = GetTextDimensions(new string[] { TitleText }, TitlePaint.FontSpacing, TitlePaint.FontMetrics.AverageCharacterWidth);

            }
            else
            {
                TitleDims = GetTextDimensions(new string[] { }, TitlePaint.FontSpacing, TitlePaint.FontMetrics.AverageCharacterWidth);
            }
            string HandleText = Myhandle;
            Point HandleDims;

            if (ShowSlogan)
            {
                HandleDims = GetTextDimensions(new string[] { HandleText }, HandlePaint.FontSpacing, HandlePaint.FontMetrics.AverageCharacterWidth);

            }
            else
            {
                HandleDims = GetTextDimensions(new string[] { }, HandlePaint.FontSpacing, HandlePaint.FontMetrics.AverageCharacterWidth);
            }
            // One extra body-line spacing is reserved between header and body. For example, title
            // spacing 60, handle spacing 25 and body spacing 50 with four lines give 60 + 25 + 50
            // + 200 = 335.
            float FinalH = TitleDims.y + HandleDims.y + TextPaint.FontSpacing + TextContentDims.y;
            float FinalW = Math.Max(TextContentDims.x, Math.Max(TitleDims.x, HandleDims.x));


            SKBitmap resizedBitmap = new SKBitmap();
            resizedBitmap = DependencyService.Get<IStorage>().GetResource(imageFile);

            var imagewidth = (double)resizedBitmap.Width;
            var imageheight = (double)resizedBitmap.Height;


            // why fifty because text me muster be a little out of the image.
            int margin = 50;
            // A 50-pixel horizontal margin must fit. Otherwise the width grows to FinalW + 50 and
            // the height follows the aspect ratio: 1080×1350 with FinalW 1200 becomes 1250×1562
            // after truncation.
            if (FinalW + margin > imagewidth)
            {
                var c = imageheight / imagewidth;
               
                imagewidth = FinalW + margin;

                imageheight = c * imagewidth;

                var imageInfo = new SKSizeI((int)imagewidth, (int)imageheight);
                // The using block disposes the previous bitmap once Resize has produced the new
                // one.
                using (var original = resizedBitmap)
                    resizedBitmap = original.Resize(imageInfo, SKFilterQuality.High);
            }

            // The vertical margin is 20% of the height after any widening. If FinalH plus that
            // margin exceeds the height, the height becomes FinalH + margin and the width scales
            // by the same ratio, e.g. height 1000, margin 200 and FinalH 900 give height 1100.
            double verticalMargin = 0.2 * imageheight;
            
            if (FinalH +verticalMargin> (float)imageheight)
            {


               
                var a = imagewidth / imageheight;
                imageheight = FinalH + verticalMargin;
                imagewidth = a * imageheight ;
              
                var imageInfo = new SKSizeI((int)imagewidth, (int)imageheight);
                using (var original = resizedBitmap)
                    resizedBitmap = original.Resize(imageInfo, SKFilterQuality.High);
            }


            // A new bitmap of the final size, with the background's color and alpha types,
            // receives the drawing. The background is drawn at the origin and fills it, since both
            // use the same truncated size.
            SKBitmap bitmap = new SKBitmap((int)imagewidth, (int)imageheight, resizedBitmap.ColorType, resizedBitmap.AlphaType);


            // This allows us to draw our text and later save out the changes to a file
            SKCanvas canvas = new SKCanvas(bitmap);

            canvas.DrawBitmap(resizedBitmap, 0, 0);
            canvas.ResetMatrix();
            // The title is centered as if it were 120 pixels narrower, which moves it 60 pixels
            // right. The logo is drawn 120 pixels left of the title and 50 above its baseline.
            // TextY starts so a block of height FinalH sits vertically centered, with DrawText
            // treating y as the baseline.
            float TextX = ((float)imagewidth / 2 - (titleWidth - 120) / 2);
            float TextY = (float)(imageheight / 2 - FinalH / 2);

            var assembly = GetType().GetTypeInfo().Assembly;

            SKBitmap resource = new SKBitmap();
            // The logo is decoded from this assembly's embedded resources, using logoImage as the
            // manifest resource name.
            using (Stream stream = assembly.GetManifestResourceStream(logoImage))
            {
                resource = SKBitmap.Decode(stream);
            }

            if (ShowSlogan)
            {
                canvas.DrawText(TitleText, TextX, TextY, TitlePaint);
                canvas.DrawBitmap(resource, TextX - 120, TextY - 50);
                // The step after the title uses the unscaled titletextsize less 15, then two
                // body-line spacings separate the handle from the text.
                TextY += titletextsize - 15;
                canvas.DrawText(HandleText, TextX, TextY, HandlePaint);
                TextY += TextPaint.FontSpacing * 2;
            }


            foreach (var textLine in TextLines)
            {
                // Each line is trimmed and centered by its measured width, so the width estimate
                // only affects canvas size, not placement.
                string templin = textLine.Trim();

                line line2 = new line(templin);
             

                float lineWidth = TextPaint.MeasureText(templin);
                TextX = (float)imagewidth / 2 - lineWidth / 2;

                canvas.DrawText(templin, TextX, TextY, TextPaint);
                TextY += TextPaint.FontSpacing;
               
            }


            TextY += headertextsize;
            //Type the day in the lower right corner
            var CurrentDay = DateTime.Now.ToString("d MMM yyy");
            float dateWidth = HandlePaint.MeasureText(CurrentDay);
            float dateX = (float)imagewidth - dateWidth;

            
            canvas.DrawText(DateTime.Now.ToString("d MMM yyy"), dateX - 10, (Convert.ToSingle(imageheight) - headertextsize), HandlePaint);

            canvas.Flush();
            // Create our Image Saving Code to save our Canvas to either a byte array or a bitmap file
            SKImage image = SKImage.FromBitmap(bitmap);
            var jpegOut = image.Encode(SKEncodedImageFormat.Jpeg, quality: 100);
            using (FileStream outStream = new FileStream(outputImageFile, FileMode.Create, FileAccess.Write))
            {
                jpegOut.SaveTo(outStream);
            }

            // resource is released through a null check because SKBitmap.Decode can return null.
            jpegOut.Dispose();
            image.Dispose();
            canvas.Dispose();
            TextPaint.Dispose();
            sktypeface.Dispose();
            HandlePaint.Dispose();
            sktypeface2.Dispose();
            TitlePaint.Dispose();
            sktypeface3.Dispose();
            resource?.Dispose();
            bitmap.Dispose();
            resizedBitmap.Dispose();
        }




    }
}
