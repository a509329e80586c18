// Stand-in for Plugin.InAppBilling (the members the app calls). Billing answers unpaid: the store can't be reached, so
// there are no purchases, a purchase attempt fails and no product prices come back. Only a test's own call puts a
// purchase in TestPurchases; there are no subscriptions.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Stubs.Phone;

namespace Plugin.InAppBilling
{
    public enum ItemType
    {
        InAppPurchase,
        Subscription
    }

    public enum PurchaseState
    {
        Unknown,
        Purchased,
        Canceled,
        Refunded,
        Purchasing,
        Failed,
        Restored,
        Deferred,
        FreeTrial,
        PaymentPending,
        PaymentPendingWaitingForCarrierCharging,
        Pending
    }

    public enum ConsumptionState
    {
        NotYetConsumed,
        Consumed
    }

    public enum PurchaseError
    {
        GeneralError,
        ServiceUnavailable
    }

    public class InAppBillingPurchase
    {
        public string Id { get; set; }

        public string ProductId { get; set; }

        public string PurchaseToken { get; set; }

        public PurchaseState State { get; set; }

        public DateTime TransactionDateUtc { get; set; }

        public ConsumptionState ConsumptionState { get; set; }
    }

    public class InAppBillingProduct
    {
        public string LocalizedPrice { get; set; }

        public string CurrencyCode { get; set; }
    }

    public class InAppBillingPurchaseException : Exception
    {
        public InAppBillingPurchaseException(PurchaseError error, string message) : base(message)
        {
            PurchaseError = error;
        }

        public PurchaseError PurchaseError { get; }
    }

    public interface IInAppBilling
    {
        Task<bool> ConnectAsync();

        Task DisconnectAsync();

        Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType);

        Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType);

        Task<bool> AcknowledgePurchaseAsync(string purchaseToken);

        Task<bool> ConsumePurchaseAsync(string productId, string purchaseToken);

        Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds);
    }

    public static class CrossInAppBilling
    {
        public static IInAppBilling Current { get; } = new UnpaidBilling();

        /// <summary>Test-only: the in-app purchases the store reports. Empty unless a test's own call adds one.</summary>
        public static readonly List<InAppBillingPurchase> TestPurchases = new List<InAppBillingPurchase>();

        internal static List<InAppBillingPurchase> Owned(ItemType itemType) =>
            itemType == ItemType.Subscription ? new List<InAppBillingPurchase>() : TestPurchases;
    }

    sealed class UnpaidBilling : IInAppBilling
    {
        /// <summary>
        /// Reports a connection even though every later store call here fails or returns only test
        /// data; the real plugin returns false when the billing service can't be reached.
        /// </summary>
        public Task<bool> ConnectAsync() => Task.FromResult(true);

        public Task DisconnectAsync() => Task.CompletedTask;

        public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType)
        {
            var owned = CrossInAppBilling.Owned(itemType);
            lock (owned) return Task.FromResult<IEnumerable<InAppBillingPurchase>>(owned.ToList());
        }

        public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType)
        {
            // Succeeds only when a test has already put a purchase with this product id in the
            // list, and returns that same object; no payment flow runs, unlike the real plugin's
            // store dialog.
            var owned = CrossInAppBilling.Owned(itemType);
            InAppBillingPurchase purchase;
            lock (owned) purchase = owned.FirstOrDefault(p => p.ProductId == productId);
            if (purchase == null)
            {
                Phone.Log("store: purchase of " + productId + " failed (the store can't be reached)");
                return Task.FromException<InAppBillingPurchase>(
                    new InAppBillingPurchaseException(PurchaseError.ServiceUnavailable, "The store can't be reached"));
            }
            Phone.Log("store: purchased " + productId);
            return Task.FromResult(purchase);
        }

        public Task<bool> AcknowledgePurchaseAsync(string purchaseToken) =>
            Task.FromResult(Find(purchaseToken, null) != null);

        public Task<bool> ConsumePurchaseAsync(string productId, string purchaseToken)
        {
            var purchase = Find(purchaseToken, productId);
            if (purchase == null)
                return Task.FromResult(false);
            purchase.ConsumptionState = ConsumptionState.Consumed;
            lock (CrossInAppBilling.TestPurchases) CrossInAppBilling.TestPurchases.Remove(purchase);
            return Task.FromResult(true);
        }

        /// <summary>
        /// Always fails, whatever the ids; the real plugin returns the store's products with their
        /// prices.
        /// </summary>
        public Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds) =>
            Task.FromException<IEnumerable<InAppBillingProduct>>(
                new InAppBillingPurchaseException(PurchaseError.ServiceUnavailable, "The store can't be reached"));

        static InAppBillingPurchase Find(string purchaseToken, string productId)
        {
            lock (CrossInAppBilling.TestPurchases)
                return CrossInAppBilling.TestPurchases.FirstOrDefault(p => p.PurchaseToken == purchaseToken && (productId == null || p.ProductId == productId));
        }
    }
}
