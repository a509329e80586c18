namespace Alnofen.Models
{
    /// <summary>
    /// An image of the daily hymn shown on the Inspiration page
    /// </summary>
    public class InspirationModel
    {
        public InspirationModel() { }

        /// <summary>
        /// Path of the image file
        /// </summary>
        public string ImageName { get; set; }

        /// <summary>
        /// Hex colour of the text on the image
        /// </summary>
        public string MyColor { get; set; }
    }
}
