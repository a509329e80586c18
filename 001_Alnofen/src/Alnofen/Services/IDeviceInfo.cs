using System.Threading.Tasks;

namespace Alnofen.Services
{
    /// <summary>
    /// Information and actions of the device, given by the platform
    /// </summary>
    public interface IDeviceInfo
    {
        /// <summary>
        /// Id of this installation of the app
        /// </summary>
        Task<string> GetDeviceId();

        /// <summary>
        /// Opens the app's page in the store
        /// </summary>
        void RateInStore();

        /// <summary>
        /// true when the user has not consented to personalised ads
        /// </summary>
        Task<bool> RequestConsentDenied();
    }
}
