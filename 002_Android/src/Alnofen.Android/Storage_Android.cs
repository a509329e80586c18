/*
 * Android implementation of IStorage, registered with the Xamarin.Forms dependency service. It
 * looks up drawables by name and returns them as resource URIs or SkiaSharp bitmaps, builds paths
 * in the app's personal folder, and deletes files there whose path contains "Temp".
 * SaveFileGallery decodes an image file into a Bitmap and passes it to SaveImage. SaveImage
 * publishes it through MediaStore on Android Q and later, or writes it straight into the public
 * Pictures directory on older versions. contentValues supplies the shared MIME type and
 * timestamps, and saveImageToStream does the PNG encoding.
 */
using System;
using Android.Net;
using Android.Graphics;
using System.Runtime.CompilerServices;
using Java.Lang;
using Alnofen.Services;
using System.IO;
using System.Linq;
using Android.OS;
using Android.Content;
using Android.Provider;
using Xamarin.Forms;
using Alnofen.Droid;
using SkiaSharp;
using SkiaSharp.Views.Android;

[assembly: Xamarin.Forms.Dependency(typeof(Storage_Android))]
namespace Alnofen.Droid
{
    public class Storage_Android : Java.Lang.Object, IStorage
    {
        private string TempFolder = "Temp";

        public string GetResourcePath(string resourceName)
        {
            var pkgName = Android.App.Application.Context.PackageName;
            var resourceID = Android.App.Application.Context.Resources.GetIdentifier(resourceName.ToLower(), "drawable", pkgName);
            var resourceUri = Android.Net.Uri.Parse("android.resource://" + Android.App.Application.Context.PackageName + "/" + resourceID);
            return resourceUri.ToString();
        }

        /// <summary>
        /// Reads the static int field named resName on class c through Java reflection, and returns
        /// -1 if any Java exception occurs, such as when the field is missing.
        /// </summary>
        static int getResId(string resName, Java.Lang.Class c)
        {
            try
            {
                Java.Lang.Reflect.Field idField = c.GetDeclaredField(resName);

                return idField.GetInt(idField);
            }
            catch (Java.Lang.Exception)
            {
                return -1;
            }
        }

        public string PrivateInternalFilePath(string FileName)
        {
            string InternalDocsPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            return System.IO.Path.Combine(InternalDocsPath, FileName);
        }

        public void DeleteAllFilesInTemp()
        {
            // Only top-level files are enumerated. The case-sensitive "Temp" test runs on the full
            // path, so a folder path containing "Temp" would match every file.
            string InternalDocsPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            var files = System.IO.Directory.EnumerateFiles(InternalDocsPath).ToList();
            var tempFiles = files.FindAll(x => x.Contains("Temp"));
            foreach (var f in tempFiles)
            {
                File.Delete(f);
            }
        }

        public void SaveFileGallery(string filePath, string desiredName)
        {
            // The read-only descriptor is closed as soon as the bitmap is decoded. The empty
            // folder name puts the image directly under "Pictures/".
            var uri = Android.Net.Uri.FromFile(new Java.IO.File(filePath));
            var parcelFileDescriptor = Android.App.Application.Context.ContentResolver.OpenFileDescriptor(uri, "r");
            var fileDescriptor = parcelFileDescriptor.FileDescriptor;
            var image = BitmapFactory.DecodeFileDescriptor(fileDescriptor);
            parcelFileDescriptor.Close();
            SaveImage(image, Android.App.Application.Context, "", desiredName);
        }

        public SKBitmap GetResource(string resourceName)
        {
            var pkgName = Android.App.Application.Context.PackageName;
            var resourceID = Android.App.Application.Context.Resources.GetIdentifier(resourceName.ToLower(),
                "drawable", pkgName);
            var image = BitmapFactory.DecodeResource(Android.App.Application.Context.Resources, resourceID);
            return SKBitmap.FromImage(image.ToSKImage());
        }

        private void SaveImage(Android.Graphics.Bitmap bitmap, Context context, string folderName, string fileName)
        {
            if (Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Q)
            {
                var values = contentValues();
                values.Put(MediaStore.Images.ImageColumns.RelativePath, "Pictures/" + folderName);
                values.Put(MediaStore.Images.ImageColumns.DisplayName, fileName);
                // IsPending keeps the new item hidden from other apps while bytes are written, and
                // the Update afterwards clears it. If Insert returns null, nothing is saved.
                values.Put(MediaStore.Images.ImageColumns.IsPending, true);
                var uri = context.ContentResolver.Insert(MediaStore.Images.Media.ExternalContentUri, values);
                if (uri != null)
                {
                    saveImageToStream(bitmap, context.ContentResolver.OpenOutputStream(uri));
                    values.Put(MediaStore.Images.ImageColumns.IsPending, false);
                    context.ContentResolver.Update(uri, values, null, null);
                }
            }
            else
            {
                // On older versions the timestamp replaces the extension, so "photo.jpg" becomes
                // "photo_<millis>.png". CreateNew throws if that file already exists, and the Data
                // column then records the path for the gallery.
                var directory = new Java.IO.File(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures).ToString());
                if (!directory.Exists())
                {
                    directory.Mkdirs();
                }
                var file = new Java.IO.File(directory, System.IO.Path.GetFileNameWithoutExtension(fileName) + "_" + Java.Lang.JavaSystem.CurrentTimeMillis() + ".png");
                saveImageToStream(bitmap, new FileStream(file.AbsolutePath, FileMode.CreateNew));
                if (file.AbsolutePath != null)
                {
                    var values = contentValues();
                    values.Put(MediaStore.Images.ImageColumns.Data, file.AbsolutePath);
                    context.ContentResolver.Insert(MediaStore.Images.Media.ExternalContentUri, values);
                }
            }
        }

        private ContentValues contentValues()
        {
            var values = new ContentValues();
            values.Put(MediaStore.Images.ImageColumns.MimeType, "image/png");
            // DateAdded is stored in seconds, dividing the milliseconds by 1000, while DateTaken
            // stays in milliseconds.
            values.Put(MediaStore.Images.ImageColumns.DateAdded, Java.Lang.JavaSystem.CurrentTimeMillis() / 1000);
            values.Put(MediaStore.Images.ImageColumns.DateTaken, Java.Lang.JavaSystem.CurrentTimeMillis());
            return values;
        }

        /// <summary>
        /// A null stream is skipped. The stream is closed on success and on a Java exception, which
        /// is then rethrown; other exception types are not caught here.
        /// </summary>
        private void saveImageToStream(Android.Graphics.Bitmap bitmap, System.IO.Stream outputStream)
        {
            if (outputStream != null)
            {
                try
                {
                    bitmap.Compress(Android.Graphics.Bitmap.CompressFormat.Png, 100, outputStream);
                    outputStream.Close();
                }
                catch (Java.Lang.Exception)
                {
                    outputStream.Close();
                    throw;
                }
            }
        }

    }
}
