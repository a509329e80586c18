/*
 * Wraps store products behind fixed product id strings. It offers a price lookup for any id and
 * shortcut price lookups for the coin packs. Ad removal is a one-off purchase that yields only
 * success or failure, while consumable coin packs and coin subscriptions return a PurchaseInfo.
 * Every call forwards its id, and the calling Page where one is taken, unchanged to
 * PurchaseManager or PurchaseProduct and awaits the result.
 */
using System.Threading.Tasks;
using Alnofen.Models;
using Xamarin.Forms;

namespace Alnofen.Core.InAppPurchases.Products
{
    public static class Purchase
    {

        /// <summary>
        /// Ad removal goes through MakeAPurchase rather than the consumable path, so the result is
        /// a bool, not a PurchaseInfo.
        /// </summary>
        public async static Task<bool> AdRemoval(Page page)
        {
            return await PurchaseManager.MakeAPurchase("adremoval", page);
        }
        public static async Task<string> GetPurchasePrice(string productId)
        {
            return await PurchaseProduct.GetPurchaseItemPrice(productId);
        }
        /// <summary>
        /// Subscription prices come from GetSubscriptionItemPrice. The coin shortcuts below use the
        /// purchase lookup with consumable ids, so a subscription price is only available here with
        /// an id such as "7contributionsubscoins".
        /// </summary>
        public static async Task< string> GetSubscriptionPrice(string productId)
        {
            return await PurchaseProduct.GetSubscriptionItemPrice(productId);
        }
        public static async Task<string> GetPrice7ContriCoins()
        {
            return await PurchaseProduct.GetPurchaseItemPrice("7contributioncoins");
        }
        public static async Task<string> GetPrice20ContriCoins()
        {
            return await PurchaseProduct.GetPurchaseItemPrice("20contributioncoins");
        }
        public static async Task<string> GetPrice40ContriCoins()
        {
            return  await PurchaseProduct.GetPurchaseItemPrice("40contributioncoins");
        }
        public static async Task<string> GetPrice60ContriCoins()
        {
            return await PurchaseProduct.GetPurchaseItemPrice("60contributioncoins");
        }
        public static async Task<string> GetPrice80ContriCoins()
        {
            return  await PurchaseProduct.GetPurchaseItemPrice("80contributioncoins");
        }
        public static async Task<string> GetPrice100ContriCoins()
        {
            return await PurchaseProduct.GetPurchaseItemPrice("100contributioncoins");
        }
        /// <summary>
        /// Consumable ids end in "contributioncoins", while subscription ids further down end in
        /// "contributionsubscoins"; each id names a different store item, so swapping them changes
        /// what is bought.
        /// </summary>
        public static async Task<PurchaseInfo> ContriCoinsSeven(Page page)
        {
            return await PurchaseManager.MakeConsumablePurchase("7contributioncoins", page);
        }

        public static async Task<PurchaseInfo> ContriCoinsTwenty(Page page)
        {
            return await PurchaseManager.MakeConsumablePurchase("20contributioncoins", page);
        }
        public static async Task<PurchaseInfo> contriCoinsFourty(Page page)
        {
            return await PurchaseManager.MakeConsumablePurchase("40contributioncoins", page);
        }
        public static async Task<PurchaseInfo> ContriCoinsSixty(Page page)
        {
           return await PurchaseManager.MakeConsumablePurchase("60contributioncoins", page);
        }
        public static async Task<PurchaseInfo> ContriCoinsEighty(Page page)
        {
            return await PurchaseManager.MakeConsumablePurchase("80contributioncoins", page);
        }
        public static async Task<PurchaseInfo> ContriCoinsHundred(Page page)
        {
            return await PurchaseManager.MakeConsumablePurchase("100contributioncoins", page);
        }
        /// <summary>
        /// Subscriptions use the same coin amounts as the consumables but go through
        /// MakeSubscription.
        /// </summary>
        public static async Task<PurchaseInfo> SubcribeContriCoinsSeven(Page page)
        {
            return await PurchaseManager.MakeSubscription("7contributionsubscoins", page);
        }
        public static async Task<PurchaseInfo> SusbcribeContriCoinsTwenty(Page page)
        {
           return await PurchaseManager.MakeSubscription("20contributionsubscoins", page);
        }
        public static async Task<PurchaseInfo> SusbcribecontriCoinsFourty(Page page)
        {
            return await PurchaseManager.MakeSubscription("40contributionsubscoins", page);
        }
        public static async Task<PurchaseInfo> SusbcribeContriCoinsSixty(Page page)
        {
            return await PurchaseManager.MakeSubscription("60contributionsubscoins", page);
        }
        public static async Task<PurchaseInfo> SusbcribeContriCoinsEighty(Page page)
        {
            return await PurchaseManager.MakeSubscription("80contributionsubscoins", page);
        }
        public static async Task<PurchaseInfo> SusbcribeContriCoinsHundred(Page page)
        {
            return await PurchaseManager.MakeSubscription("100contributionsubscoins", page);
        }

    }
}
