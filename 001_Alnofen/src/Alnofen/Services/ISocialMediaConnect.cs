namespace Alnofen.Services
{
    /// <summary>
    /// Posting to social media apps of the device
    /// </summary>
    public interface ISocialMediaConnect
    {
    }
}
