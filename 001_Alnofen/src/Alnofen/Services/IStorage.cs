using SkiaSharp;

namespace Alnofen.Services
{
    /// <summary>
    /// Files and resources of the device, given by the platform
    /// </summary>
    public interface IStorage
    {
        /// <summary>
        /// Full path of a file in the app's private folder
        /// </summary>
        string PrivateInternalFilePath(string FileName);

        /// <summary>
        /// Deletes the temporary files of the app's private folder
        /// </summary>
        void DeleteAllFilesInTemp();

        /// <summary>
        /// Saves an image file into the device's gallery
        /// </summary>
        void SaveFileGallery(string filePath, string desiredName);

        /// <summary>
        /// A drawable resource as a bitmap
        /// </summary>
        SKBitmap GetResource(string resourceName);
    }
}
