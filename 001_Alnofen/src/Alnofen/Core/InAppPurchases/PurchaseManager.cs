/*
 * Wraps the in-app billing calls in PurchaseProduct and keeps a local record of two ad-removal
 * products, "adremoval" and "interstitialadremoval", in AppSettings as the text of a
 * PurchaseState. MakeAPurchase, IsProductPurchased and RestorePreviousPurchase write that text
 * after asking the store. AdRemovalLocalPurchaseIsActive and InterstitialAdRemovalPurchaseIsActive
 * read it back without the network through PurchaseStateMap. A Purchased or Restored state counts
 * as owned, and a failed purchase or a negative store answer overwrites the record so the local
 * checks turn false. Price, subscription and consumable calls pass straight through without
 * storing anything.
 */
using System;
using System.Threading.Tasks;
using Alnofen.Core.LocalData;
using Alnofen.Helper;
using Alnofen.Models;
using Plugin.InAppBilling;
using Xamarin.Forms;

namespace Alnofen.Core.InAppPurchases
{
    public static class PurchaseManager 
    {
        private static bool PurchaseCheckResult;
        /// <summary>
        /// Becomes true once IsProductPurchased has reached the store, whatever the store answered;
        /// it stays false while the device is offline, and nothing here sets it back to false.
        /// </summary>
        public static bool PurchaseChecked { get; private set; }
        static PurchaseManager()
        {
            PurchaseChecked = false;
        }

        public static async Task<string> GetProductPrice(string ProductId)
        {
            return await PurchaseProduct.GetPurchaseItemPrice(ProductId);
        }

        public static async Task<bool> MakeAPurchase(string ProductId,Page page)
        {
            // Any state other than Purchased or Restored, such as Canceled or Failed, falls
            // through to the Unknown branch below and returns false.
            PurchaseState result = await PurchaseProduct.Purchase(ProductId,page);
            Debug.Print("Attempted Purchase, result is = " + result.ToString());
            if (result == PurchaseState.Purchased || result == PurchaseState.Restored)
            {
                Debug.Print("Saving the user's token into device memory");
                // Only these two product ids are recorded locally; any other id still returns true
                // here but leaves AppSettings untouched.
                if (ProductId == "adremoval") {
                    AppSettings.LocalInAppPurchaseStatus = result.ToString();
                } else if (ProductId == "interstitialadremoval")
                {
                    AppSettings.LocalInterstitialAdsRemovalPurchase = result.ToString();
                }
                return true;
            }
            // Writing Unknown replaces an earlier Purchased record for this product, so the
            // matching local check returns false after a failed or cancelled attempt.
            if (ProductId == "adremoval")
            {
                AppSettings.LocalInAppPurchaseStatus =  PurchaseState.Unknown.ToString();
            } else if (ProductId == "interstitialadremoval")
            {
                AppSettings.LocalInterstitialAdsRemovalPurchase = PurchaseState.Unknown.ToString();
            }
            return false;
        }

        public static async Task<PurchaseInfo> MakeSubscription(string ProductId, Page page)
        {
            return await PurchaseProduct.Subscribe(ProductId, page);
        }

        public static async Task<PurchaseInfo> MakeConsumablePurchase(string ProductId, Page page)
        {
            return await PurchaseProduct.PurchaseConsumable(ProductId, page);
        }

        public static async Task<bool> IsProductPurchased(string ProductId)
        {
            Debug.Print("Checking if the user has a purchase already");
            if (DeviceUtility.NetworkIsConnected())
            {
                var result = await PurchaseProduct.WasItemPurchased(ProductId);
                PurchaseChecked = true;
                // Unknown means the store could not answer; the method returns before touching
                // AppSettings, so the last stored status stays in force for the local checks.
                if (result == PurchaseState.Unknown)
                {
                    Debug.Print("Unable to check for token online");
                    return false;
                }
                
                if (result == PurchaseState.Purchased || result == PurchaseState.Restored)
                {
                    Debug.Print("valid token found online");
                    if (ProductId == "adremoval") {
                        AppSettings.LocalInAppPurchaseStatus = result.ToString();
                    } else if (ProductId == "interstitialadremoval")
                    {
                        AppSettings.LocalInterstitialAdsRemovalPurchase = result.ToString();
                    }
                    return true;
                }
                Debug.Print("No online token found");
                // A definite answer other than Purchased or Restored, for example Canceled or
                // Refunded, clears the stored record to Unknown.
                if (ProductId == "adremoval")
                {
                    AppSettings.LocalInAppPurchaseStatus = PurchaseState.Unknown.ToString();
                } else if (ProductId == "interstitialadremoval")
                {
                    AppSettings.LocalInterstitialAdsRemovalPurchase = PurchaseState.Unknown.ToString();
                }
                return false;
            }
            else
            {
                // Offline, the method returns false without reading the stored status; in this
                // class only AdRemovalLocalPurchaseIsActive and
                // InterstitialAdRemovalPurchaseIsActive read it.
                Debug.Print("User does not have internet connection, resorting to checking local token");
            }
            return false;
        }

        /// <summary>
        /// Local check of the stored ad-removal status: a stored "Restored" maps to Restored and
        /// returns true, while "" or "Unknown" map to Unknown and return false.
        /// </summary>
        public static bool AdRemovalLocalPurchaseIsActive()
        {
            var status = AppSettings.LocalInAppPurchaseStatus;
            // A null stored value would make PurchaseStateMap throw on Contains; the catch logs
            // the message and the method returns false.
            try
            {
                var result = PurchaseStateMap(status);
                if (result == PurchaseState.Purchased || result == PurchaseState.Restored)
                {
                    return true;
                }
                return false;
            }
            catch (Exception e)
            {
                Debug.Print(e.Message);
            }
            return false;
        }

        /// <summary>
        /// Same check as AdRemovalLocalPurchaseIsActive, made against the interstitial setting.
        /// </summary>
        public static bool InterstitialAdRemovalPurchaseIsActive()
        {
            var status = AppSettings.LocalInterstitialAdsRemovalPurchase;
            try
            {
                var result = PurchaseStateMap(status);
                if (result == PurchaseState.Purchased || result == PurchaseState.Restored)
                {
                    return true;
                }
                return false;
            }
            catch (Exception e)
            {
                Debug.Print(e.Message);
            }
            return false;
        }
        /// <summary>
        /// Turns stored text back into a PurchaseState by substring matching in a fixed order,
        /// where the first hit wins. Stored values are whole enum names from ToString, so
        /// "Purchased" fails the Canceled through PaymentPending checks and stops at Purchased.
        /// Text that matches no name, including "Unknown", yields Unknown.
        /// </summary>
        private static PurchaseState PurchaseStateMap(string state)
        {
            // An empty string is what RestorePreviousPurchase writes when the store finds no
            // receipt.
            if (state == "")
            {
                return PurchaseState.Unknown;
            }
            if (state.Contains(PurchaseState.Canceled.ToString()))
            {
                return PurchaseState.Canceled;
            }
            if (state.Contains(PurchaseState.Deferred.ToString()))
            {
                return PurchaseState.Deferred;
            }
            else if (state.Contains(PurchaseState.Failed.ToString()))
            {
                return PurchaseState.Failed;
            }
            else if (state.Contains(PurchaseState.FreeTrial.ToString()))
            {
                return PurchaseState.FreeTrial;
            }
            else if (state.Contains(PurchaseState.PaymentPending.ToString()))
            {
                return PurchaseState.PaymentPending;
            }
            else if (state.Contains(PurchaseState.Purchased.ToString()))
            {
                return PurchaseState.Purchased;
            }
            else if (state.Contains(PurchaseState.Purchasing.ToString()))
            {
                return PurchaseState.Purchasing;
            }
            else if (state.Contains(PurchaseState.Refunded.ToString()))
            {
                return PurchaseState.Refunded;
            }
            else if (state.Contains(PurchaseState.Restored.ToString()))
            {
                return PurchaseState.Restored;
            }
           
            return PurchaseState.Unknown;
        }

        /// <summary>
        /// Only a Purchased answer counts as found here. The user sees a toast on success or when
        /// there is no connection, and an alert when the store finds nothing.
        /// </summary>
        public static async Task<bool> RestorePreviousPurchase (string ProductId, Page page)
        {
            if (DeviceUtility.NetworkIsConnected())
            {
                var result = await PurchaseProduct.WasItemPurchased(ProductId);

                if (result == PurchaseState.Unknown)
                {
                    Debug.Print("Unable to check for token online");
                    return false;
                }

                if (result == PurchaseState.Purchased)
                {
                    Debug.Print("valid token found online");
                    AppSettings.LocalInAppPurchaseStatus = result.ToString();
                    UserDiologs.ToastNotification("Purchase Restoration Successful, changes will reflect when App restart", new TimeSpan(0, 0, 5));
                    return true;
                }
                Debug.Print("No online token found");
                // Clearing the setting to an empty string makes AdRemovalLocalPurchaseIsActive
                // return false, since PurchaseStateMap maps "" to Unknown.
                AppSettings.LocalInAppPurchaseStatus = "";
                await UserDiologs.Alert("No Purchase Reciept Found", "The store could not find any previous purchase for the ad removal licence. Please continue to make a purchase.", page, "Ok");
                return false;
            }
            else UserDiologs.ToastNotification("Connection Failed, Could not connect to the store, please check your internet and try again",new TimeSpan(0,0,4));
            return false;
        }
    }
}
