namespace Alnofen.Models
{
    /// <summary>
    /// What an image of hymn verses is made of
    /// </summary>
    public class ImageModel
    {
        public ImageModel() { }

        public string Paragraph { get; set; }

        public string BackgroundImage { get; set; }

        public string LogoImage { get; set; }

        public string ColorHex { get; set; }

        public string AuthorInfo { get; set; }

        public string Title { get; set; }
    }
}
