// Stand-in for Android.Views, Android.Graphics, Android.Net and Android.Provider (Mono.Android): views as far as
// renderers use them, the window's flags, bitmaps (held as SkiaSharp bitmaps), URIs, and the MediaStore names.
using System;
using System.IO;
using System.Text;
using SkiaSharp;

namespace Android.Views
{
    [Flags]
    public enum WindowManagerFlags
    {
        KeepScreenOn = 0x80,
    }

    public enum LayerType
    {
        None = 0,
        Software = 1,
    }

    public class Window : Java.Lang.Object
    {
        public WindowManagerFlags Flags { get; private set; }

        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask)
        {
            Flags = (Flags & ~mask) | (flags & mask);
        }
    }

    public class View : Java.Lang.Object
    {
        public View(Android.Content.Context context)
        {
            Context = context;
        }

        public Android.Content.Context Context { get; }

        public LayerType LayerType { get; private set; }

        /// <summary>
        /// The paint argument is ignored here and only the layer type is kept, unlike Android,
        /// which uses the paint when it composes the layer.
        /// </summary>
        public void SetLayerType(LayerType layerType, Android.Graphics.Paint paint)
        {
            LayerType = layerType;
        }
    }

    public class ViewGroup : View
    {
        public ViewGroup(Android.Content.Context context) : base(context)
        {
        }
    }
}

namespace Android.Graphics
{
    public class Paint : Java.Lang.Object
    {
    }

    public class Bitmap : Java.Lang.Object
    {
        internal Bitmap(SKBitmap bitmap)
        {
            SKBitmap = bitmap;
        }

        internal SKBitmap SKBitmap { get; }

        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            return SKBitmap.Encode(stream, format.Format, quality);
        }

        public sealed class CompressFormat : Java.Lang.Object
        {
            public static readonly CompressFormat Jpeg = new CompressFormat(SKEncodedImageFormat.Jpeg);
            public static readonly CompressFormat Png = new CompressFormat(SKEncodedImageFormat.Png);

            CompressFormat(SKEncodedImageFormat format)
            {
                Format = format;
            }

            internal SKEncodedImageFormat Format { get; }
        }
    }

    public static class BitmapFactory
    {
        /// <summary>Decodes the picture in the file, null when it cannot.</summary>
        public static Bitmap DecodeFileDescriptor(Java.IO.FileDescriptor fd) => Decode(fd.Path);

        /// <summary>Decodes the drawable whose resource id is given, null when there is none.</summary>
        public static Bitmap DecodeResource(Android.Content.Res.Resources res, int id) => Decode(res.FileOf(id));

        static Bitmap Decode(string path)
        {
            var bitmap = path == null || !File.Exists(path) ? null : SKBitmap.Decode(path);
            return bitmap == null ? null : new Bitmap(bitmap);
        }
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string text;

        Uri(string text)
        {
            this.text = text;
        }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public static Uri FromFile(Java.IO.File file) => new Uri("file://" + Encode(file.AbsolutePath, "/"));

        /// <summary>Percent-encodes all but letters, digits and _-!.~'()*.</summary>
        public static string Encode(string s) => Encode(s, "");

        static string Encode(string s, string allow)
        {
            var sb = new StringBuilder();
            foreach (var b in Encoding.UTF8.GetBytes(s))
            {
                var c = (char)b;
                if (b < 128 && (char.IsLetterOrDigit(c) || "_-!.~'()*".IndexOf(c) >= 0 || allow.IndexOf(c) >= 0)) sb.Append(c);
                else sb.Append('%').Append(b.ToString("X2"));
            }
            return sb.ToString();
        }

        public override string ToString() => text;
    }
}

namespace Android.Provider
{
    public static class MediaStore
    {
        public static class Images
        {
            public static class Media
            {
                public static Android.Net.Uri ExternalContentUri { get; } = Android.Net.Uri.Parse("content://media/external/images/media");
            }

            public static class ImageColumns
            {
                public const string Data = "_data";
                public const string MimeType = "mime_type";
                public const string DateAdded = "date_added";
                public const string DateTaken = "datetaken";
                public const string RelativePath = "relative_path";
                public const string DisplayName = "_display_name";
                public const string IsPending = "is_pending";
            }
        }
    }
}

namespace SkiaSharp.Views.Android
{
    // Stand-in for SkiaSharp.Views.Android's extensions between Android bitmaps and SkiaSharp.
    public static class AndroidExtensions
    {
        public static SKImage ToSKImage(this global::Android.Graphics.Bitmap bitmap) => SKImage.FromBitmap(bitmap.SKBitmap);
    }
}
