// Stand-in for Plugin.StoreReview (the members the app calls). The in-app review is not supported on this phone, so the
// app shows its own "rate the app" action sheet; a review request is only noted in the device log.
using System.Threading.Tasks;
using Stubs.Phone;

namespace Plugin.StoreReview
{
    public interface IStoreReview
    {
        Task RequestReview(bool testMode);
    }

    public static class CrossStoreReview
    {
        public static bool IsSupported => false;

        public static IStoreReview Current { get; } = new PhoneStoreReview();

        sealed class PhoneStoreReview : IStoreReview
        {
            public Task RequestReview(bool testMode)
            {
                Phone.Log("store: review requested");
                return Task.CompletedTask;
            }
        }
    }
}
