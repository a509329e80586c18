using System.Threading.Tasks;

namespace Alnofen.Services
{
    /// <summary>
    /// Full screen ads, given by the platform
    /// </summary>
    public interface IAdInterstitial
    {
        /// <summary>
        /// Loads an ad of the ad unit
        /// </summary>
        Task Load(string AdId);

        /// <summary>
        /// true when an ad is ready to be shown
        /// </summary>
        bool IsLoaded();

        /// <summary>
        /// Shows the loaded ad
        /// </summary>
        Task ShowAd();
    }
}
