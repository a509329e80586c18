/*
 * Wraps the in-app billing plugin to buy one-time items, consumables and subscriptions, read their
 * localized prices and look up past purchases. Each store method takes CrossInAppBilling.Current,
 * connects, does its work and disconnects in a finally block. The purchase methods alert the user
 * on the given page, acknowledge Purchased and Restored results, and save Pending or
 * PaymentPending results through AddPendingTransaction into a JSON list kept in Preferences.
 * CheckAllPendingTransations later reads that list, compares it with the store's purchases of both
 * item types, acknowledges entries that have reached Purchased and writes the remainder back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alnofen.Helper;
using Alnofen.Models;
using Plugin.InAppBilling;
using Xamarin.Essentials;
using Xamarin.Forms;


namespace Alnofen.Core.InAppPurchases
{
    /// <summary>
    /// Declares no fields; the one piece of shared state is the Preferences entry behind
    /// PendingTransactions, which every member reaches through that property.
    /// </summary>
    public static class PurchaseProduct
    {
        /// <summary>
        /// Each get builds a new list from the stored JSON, so changes to the returned list are
        /// kept only once the list is assigned back through the setter.
        /// </summary>
        public static List<InAppBillingPurchase> PendingTransactions
        {
            get
            {
                // With no stored key, an empty list is returned and nothing is written.
                if (Preferences.ContainsKey("PendingTransactions"))
                {
                    // The null-coalescing fallback turns a stored value that deserializes to null
                    // into an empty list.
                    return JsonSerialize.Deserialize<List<InAppBillingPurchase>>(Preferences.Get("PendingTransactions", "")) ?? new List<InAppBillingPurchase>();
                }
                return new List<InAppBillingPurchase>();
            }

            // Serializes the whole list and overwrites the stored string. Anything added under the
            // key after the caller read its copy is replaced.
            set
            {
                var list = JsonSerialize.Serialize(value);
                Preferences.Set("PendingTransactions", list);

            }

        }

        /// <summary>
        /// Read, append, write back. No duplicate check is made, so adding the same purchase twice
        /// stores it twice.
        /// </summary>
        public static void AddPendingTransaction(InAppBillingPurchase purchase)
        {
            var list = PendingTransactions;
            list.Add(purchase);
            PendingTransactions = list;
        }

        /// <summary>
        /// Being async void, callers cannot await it or see when it finishes. Any exception is
        /// caught and printed, so the stored list stays as it was. With an empty list or no store
        /// connection it returns before changing anything.
        /// </summary>
        public static async void CheckAllPendingTransations()
        {
            try
            {
                var purchases = PendingTransactions;

                if (purchases.Count == 0)
                {
                    return;
                }

                var billing = CrossInAppBilling.Current;
                var connected = await billing.ConnectAsync();

                if (!connected)
                {
                    return;
                }

                // Both item types are fetched because pending entries come from PurchaseConsumable
                // and Purchase (InAppPurchase) as well as from Subscribe (Subscription).
                var onlinePurchases = (List<InAppBillingPurchase>)await billing.GetPurchasesAsync(ItemType.InAppPurchase);
                var onlinesubscribtions = (List<InAppBillingPurchase>)await billing.GetPurchasesAsync(ItemType.Subscription);
                var purchasesToRemove = new List<InAppBillingPurchase>();

                foreach (var purchase in purchases)
                {
                    foreach (var i in onlinePurchases)
                    {
                        // Entries are matched by transaction Id, not ProductId, and only the
                        // Purchased state counts. For example, stored entries with Ids 1 and 2,
                        // where the store reports 1 as Purchased and 2 as PaymentPending, give one
                        // acknowledgement for 1; 1 is removed and 2 is kept for a later check.
                        if (i.Id == purchase.Id && i.State == PurchaseState.Purchased)
                        {
                            await billing.AcknowledgePurchaseAsync(i.PurchaseToken);
                            purchasesToRemove.Add(purchase);
                        }
                    }
                    // Same matching against subscriptions, so an entry matched in both lists is
                    // acknowledged and queued for removal twice.
                    foreach (var o in onlinesubscribtions)
                    {
                        if (o.Id == purchase.Id && o.State == PurchaseState.Purchased)
                        {
                            await billing.AcknowledgePurchaseAsync(o.PurchaseToken);
                            purchasesToRemove.Add(purchase);
                        }
                    }
                }

                // Removal waits until the loops finish, because changing purchases while
                // enumerating it would throw InvalidOperationException.
                foreach (var i in purchasesToRemove)
                {
                    purchases.Remove(i);
                }

                // Writes back only the entries that were not settled. This line is reached only
                // when nothing above threw.
                PendingTransactions = purchases;
            }
            catch (Exception ex)
            {
                Debug.Print(ex.Message);
            }
        }

        /// <summary>
        /// Returns Purchased or Restored when the item was acknowledged, and Unknown for every
        /// other path, including pending, failed, null, no connection and exceptions. States not
        /// matched by the branches below show no alert and also give Unknown.
        /// </summary>
        public static async Task<PurchaseState> Purchase(string productId, Page page)
        {
            // Always buys as a non-consumable in-app item. Subscriptions go through Subscribe.
            const ItemType purchasableType = ItemType.InAppPurchase;
            var billing = CrossInAppBilling.Current;
            var StateOfPurchase = PurchaseState.Unknown;

            try
            {
                var connected = await billing.ConnectAsync();
                if (!connected)
                {

                    await UserDiologs.Alert("Purchase Unsuccessful", "Could not connect, please check your internet connection and try again", page, "Ok");
                    //Couldn't connect
                    Debug.Print("could not connect");
                    // A return inside try still runs the finally block, so DisconnectAsync is
                    // called even when the connection was refused.
                    return StateOfPurchase;
                }

                //Purchase
                var purchase = await billing.PurchaseAsync(productId, purchasableType);

                //Possibility that a null came through.
                if (purchase == null)
                {

                    await UserDiologs.Alert("Purchase Unsuccessful", "A purchase could not be completed, something went wrong, please try again", page, "Ok");
                    Debug.Print("Purchase is null");
                    //did not purchase
                }
                else if (purchase.State == PurchaseState.Purchased)
                {
                    var id = purchase.Id;
                    var token = purchase.PurchaseToken;
                    var state = purchase.State;

                    Debug.Print("Token = " + purchase.PurchaseToken);
                    Debug.Print("ID = " + purchase.Id);
                    Debug.Print("State = " + purchase.State);

                    // The state is set before acknowledging, so if AcknowledgePurchaseAsync
                    // throws, the catch shows the unsuccessful alert and the method still returns
                    // Purchased.
                    StateOfPurchase = purchase.State;
                    await billing.AcknowledgePurchaseAsync(purchase.PurchaseToken);

                    await UserDiologs.Alert("Purchase Success", "Your purchase was completed successfully. Thank you for showing your support", page, "Ok");

                }
                else if (purchase.State == PurchaseState.Pending)
                {
                    // The purchase is saved only after the user dismisses this alert, whereas the
                    // PaymentPending branch saves it first.
                    await UserDiologs.Alert("Purchase Currently Processing", "Please wait a few minutes then restart your App to see changes", page, "Ok");
                    // Stored so CheckAllPendingTransations can acknowledge it once the store
                    // reports Purchased. The return value stays Unknown, so the caller must not
                    // deliver the item yet.
                    AddPendingTransaction(purchase);
                    //Pending case, don't deliver the product;
                }else if(purchase.State == PurchaseState.PaymentPending || purchase.State == PurchaseState.PaymentPendingWaitingForCarrierCharging)
                {
                    // Saved before the alert is awaited, so the entry is stored even if the alert
                    // never returns.
                    AddPendingTransaction(purchase);
                    await UserDiologs.Alert("Purchase Currently Processing", "Please wait a few minutes then restart your App to see changes", page, "Ok");
                    //Pening case, dont delever the product
                }
                else if (purchase.State == PurchaseState.Restored)
                {
                    StateOfPurchase = purchase.State;
                    await billing.AcknowledgePurchaseAsync(purchase.PurchaseToken);
                    await UserDiologs.Alert("Purchase Restored Successfully", "Your purchase restoration was completed. Thank you for your showing support", page, "Ok");
                }
                else if (purchase.State == PurchaseState.Failed)
                {

                    await UserDiologs.Alert("Purchase Failed", "Something went wrong, a purchase could not be made, please try again", page, "Ok");

                    //Failed case, tell the user something went wrong.
                }

            }
            catch (InAppBillingPurchaseException purchaseEx)
            {
                // PurchaseError is appended so the user sees the plugin's error kind.
                await UserDiologs.Alert("Purchase Unsuccessful", "A purchase could not be completed.\n" + purchaseEx.PurchaseError, page, "Ok");
                Debug.Print(purchaseEx.PurchaseError);
            }
            catch (Exception ex)
            {
                Debug.Print(ex.Message);
                await UserDiologs.Alert("Purchase Unsuccessful", "A purchase could not be completed.\n" + ex.Message, page, "Ok");

                //Something else has gone wrong, log it.
            }
            finally
            {
                // Runs after every path, including early returns and caught exceptions. An
                // exception thrown here propagates to the caller.
                await billing.DisconnectAsync();
            }

            return StateOfPurchase;


        }
        /// <summary>
        /// Unlike Purchase, the outcome is reported to the caller through PurchaseInfo instead of
        /// an alert, except for no connection, a null result and exceptions, which also alert.
        /// PurchaseStatus is true only for Purchased and Restored.
        /// </summary>
        public static async Task<PurchaseInfo> PurchaseConsumable(string productId, Page page)
        {
            const ItemType purchasableType = ItemType.InAppPurchase;
            var billing = CrossInAppBilling.Current;

            try
            {
                var connected = await billing.ConnectAsync();
                if (!connected)
                {

                    await UserDiologs.Alert("Purchase Unsuccessful", "Could not connect, please check your internet connection and try again", page, "Ok");
                    //Couldn't connect
                    Debug.Print("could not connect");
                    // PurchaseState is left at its default here, unlike the matching branch in
                    // Subscribe, which sets it to Unknown.
                    var purchaseInfo = new PurchaseInfo() { PurchaseStatus = false, ErrorMessage = "Could not connect to the Store, check your Internet connection" };
                    return purchaseInfo;
                }

                //Purchase
                var purchase = await billing.PurchaseAsync(productId, purchasableType);

                //Possibility that a null came through.
                if (purchase == null)
                {

                    await UserDiologs.Alert("Purchase Unsuccessful", "A purchase could not be completed, something went wrong, please try again", page, "Ok");
                    Debug.Print("Purchase is null");
                    var purchaseInfo = new PurchaseInfo() { PurchaseStatus = false, ErrorMessage = "Purchase could not be completed; something went wrong, please try again" };
                    return purchaseInfo;
                    //did not purchase
                }
                else if (purchase.State == PurchaseState.Purchased)
                {
                    // Acknowledges first and then consumes with the same token, so the product can
                    // be bought again. If either call throws, the catch returns PurchaseStatus
                    // false even though the store has already charged.
                    await billing.AcknowledgePurchaseAsync(purchase.PurchaseToken);
                    await billing.ConsumePurchaseAsync(productId, purchase.PurchaseToken);

                    var id = purchase.Id;
                    var token = purchase.PurchaseToken;
                    var state = purchase.State;

                    Debug.Print("Token = " + purchase.PurchaseToken);
                    Debug.Print("ID = " + purchase.Id);
                    Debug.Print("State = " + purchase.State);




                    var stateOfPurchase = purchase.State;

                    // Only this success branch fills PurchaseDate (from TransactionDateUtc) and
                    // PurchaseId. ErrorMessage is set to empty so callers can test it without a
                    // null check.
                    var purchaseInfo = new PurchaseInfo()
                    {
                        PurchaseStatus = true,
                        PurchaseDate = purchase.TransactionDateUtc,
                        PurchaseId = purchase.Id,
                        PurchaseState = purchase.State.ToString(),
                        ErrorMessage = ""
                    };

                    return purchaseInfo;

                }
                else if (purchase.State == PurchaseState.Pending)
                {

                    // Saved for CheckAllPendingTransations. That method acknowledges the entry but
                    // does not consume it.
                    AddPendingTransaction(purchase);
                    var purchaseInfo = new PurchaseInfo()
                    {
                        PurchaseStatus = false,
                        PurchaseState = purchase.State.ToString(),
                        ErrorMessage = "Still purchasing"

                    };

                    return purchaseInfo;
                    //Pending case, don't deliver the product;
                }
                else if (purchase.State == PurchaseState.PaymentPending || purchase.State == PurchaseState.PaymentPendingWaitingForCarrierCharging)
                {
                    AddPendingTransaction(purchase);
                    var purchaseInfo = new PurchaseInfo()
                    {
                        PurchaseStatus = false,
                        PurchaseState = purchase.State.ToString(),
                        ErrorMessage = "Payment Pending"

                    };

                    return purchaseInfo;
                    //Pening case, dont delever the product
                }
                else if (purchase.State == PurchaseState.Restored)
                {

                    // A restored consumable is acknowledged but not consumed here. The returned
                    // info carries no date, Id or ErrorMessage.
                    await billing.AcknowledgePurchaseAsync(purchase.PurchaseToken);

                    var purchaseInfo = new PurchaseInfo()
                    {
                        PurchaseStatus = true,
                        PurchaseState = purchase.State.ToString()
                    };

                    return purchaseInfo;
                }
                else if (purchase.State == PurchaseState.Failed)
                {

                    var purchaseInfo = new PurchaseInfo()
                    {
                        PurchaseStatus = false,
                        PurchaseState = purchase.State.ToString(),
                        ErrorMessage = "Purchase failed"
                    };

                    return purchaseInfo;

                    //Failed case, tell the user something went wrong.
                }



                // Reached for any state not handled above. It is reported as Unknown without an
                // alert.
                var failed = new PurchaseInfo()
                {
                    PurchaseStatus = false,
                    PurchaseState = PurchaseState.Unknown.ToString(),
                    ErrorMessage = "Something went wrong"
                };

                return failed;

            }
            catch (InAppBillingPurchaseException purchaseEx)
            {
                await UserDiologs.Alert("Purchase Unsuccessful", "A purchase could not be completed.\n" + purchaseEx.PurchaseError, page, "Ok");
                Debug.Print(purchaseEx.PurchaseError);

                var purchaseInfo = new PurchaseInfo()
                {
                    PurchaseStatus = false,
                    PurchaseState = PurchaseState.Unknown.ToString(),
                    ErrorMessage = purchaseEx.PurchaseError.ToString()
                };

                return purchaseInfo;
            }
            catch (Exception ex)
            {
                Debug.Print(ex.Message);
                await UserDiologs.Alert("Purchase Unsuccessful", "A purchase could not be completed.\n" + ex.Message, page, "Ok");

                // For any other exception, the raw exception message becomes ErrorMessage.
                PurchaseInfo purchaseInfo = new PurchaseInfo()
                {
                    PurchaseStatus = false,
                    PurchaseState = PurchaseState.Unknown.ToString(),
                    ErrorMessage = ex.Message
                };

                return purchaseInfo;
            }
            finally
            {
                // Disconnects after every return above, including the early returns inside try and
                // catch.
                await billing.DisconnectAsync();
            }


        }

        /// <summary>
        /// Follows PurchaseConsumable step for step, but buys as ItemType.Subscription and never
        /// consumes. A successful subscription is acknowledged only.
        /// </summary>
        public static async Task<PurchaseInfo> Subscribe(string productId, Page page)
        {
            const ItemType purchasableType = ItemType.Subscription;
            var billing = CrossInAppBilling.Current;

            try
            {

                var connected = await billing.ConnectAsync();
                if (!connected)
                {

                    await UserDiologs.Alert("Purchase Unsuccessful", "Could not connect, please check your internet connection and try again", page, "Ok");
                    //Couldn't connect
                    Debug.Print("could not connect");
                    // Unlike PurchaseConsumable, every failure info here sets PurchaseState to
                    // Unknown, so callers can parse it back to the enum.
                    var purchaseInfo = new PurchaseInfo() { PurchaseStatus = false, PurchaseState = PurchaseState.Unknown.ToString(), ErrorMessage = "Could not connect to the store, please check your internet connection" };
                    return purchaseInfo;
                }

                //Purchase
                var purchase = await billing.PurchaseAsync(productId, purchasableType);

                //Possibility that a null came through.
                if (purchase == null)
                {

                    await UserDiologs.Alert("Subscription Unsuccessful", "A subscription could not be completed, something went wrong, please try again", page, "Ok");
                    Debug.Print("Purchase is null");
                    var purchaseInfo = new PurchaseInfo() { PurchaseStatus = false, PurchaseState = PurchaseState.Unknown.ToString(), ErrorMessage = "Something went wrong, please try again" };
                    return purchaseInfo;
                    //did not purchase
                }
                else if (purchase.State == PurchaseState.Purchased)
                {
                    var id = purchase.Id;
                    var token = purchase.PurchaseToken;
                    var state = purchase.State;

                    Debug.Print("Token = " + purchase.PurchaseToken);
                    Debug.Print("ID = " + purchase.Id);
                    Debug.Print("State = " + purchase.State);

                    // If acknowledgement throws, the catch returns a failure PurchaseInfo,
                    // although the store may already have started the subscription.
                    await billing.AcknowledgePurchaseAsync(purchase.PurchaseToken);

                    var purchaseInfo = new PurchaseInfo()
                    {
                        PurchaseStatus = true,
                        PurchaseState = purchase.State.ToString(),
                        PurchaseDate = purchase.TransactionDateUtc,
                        PurchaseId = purchase.Id,
                        ErrorMessage = ""
                    };

                    return purchaseInfo;

                }
                else if (purchase.State == PurchaseState.Pending)
                {
                    // Saved so CheckAllPendingTransations, which also queries Subscription
                    // purchases, can acknowledge it later.
                    AddPendingTransaction(purchase);

                    var purchaseInfo = new PurchaseInfo()
                    {
                        PurchaseStatus = false,
                        ErrorMessage = "Still purchasing",
                        PurchaseState = purchase.State.ToString()
                    };

                    return purchaseInfo;
                    //Pending case, don't deliver the product;
                }
                else if (purchase.State == PurchaseState.PaymentPending || purchase.State == PurchaseState.PaymentPendingWaitingForCarrierCharging)
                {
                    AddPendingTransaction(purchase);
                    var purchaseInfo = new PurchaseInfo()
                    {
                        PurchaseStatus = false,
                        ErrorMessage = "Payment Pending",
                        PurchaseState = purchase.State.ToString()
                    };
                    //Pening case, dont delever the product

                    return purchaseInfo;
                }
                else if (purchase.State == PurchaseState.Restored)
                {

                    await billing.AcknowledgePurchaseAsync(purchase.PurchaseToken);

                    var purchaseInfo = new PurchaseInfo()
                    {
                        PurchaseStatus = true,
                        PurchaseState = purchase.State.ToString()
                    };

                    return purchaseInfo;
                }
                else if (purchase.State == PurchaseState.Failed)
                {

                    var purchaseInfo = new PurchaseInfo()
                    {
                        PurchaseStatus = false,
                        ErrorMessage = "Purchasing Failed",
                        PurchaseState = purchase.State.ToString()
                    };

                    return purchaseInfo;
                    //Failed case, tell the user something went wrong.
                }
                // Reached for states not handled above. No alert is shown.
                var failed = new PurchaseInfo()
                {
                    PurchaseStatus = false,
                    PurchaseState = PurchaseState.Unknown.ToString(),
                    ErrorMessage = "something went wrong"
                };

                return failed;

            }
            catch (InAppBillingPurchaseException purchaseEx)
            {
                await UserDiologs.Alert("subscription Unsuccessful", "A purchase could not be completed.\n" + purchaseEx.PurchaseError, page, "Ok");
                Debug.Print(purchaseEx.PurchaseError);
                var purchaseInfo = new PurchaseInfo()
                {
                    PurchaseStatus = false,
                    PurchaseState = PurchaseState.Unknown.ToString(),
                    ErrorMessage = purchaseEx.PurchaseError.ToString()
                };

                return purchaseInfo;
            }
            catch (Exception ex)
            {
                Debug.Print(ex.Message);
                await UserDiologs.Alert("Purchase Unsuccessful", "A purchase could not be completed.\n" + ex.Message, page, "Ok");

                var purchaseInfo = new PurchaseInfo()
                {
                    PurchaseStatus = false,
                    PurchaseState = PurchaseState.Unknown.ToString(),
                    ErrorMessage = ex.Message
                };

                return purchaseInfo;
            }
            finally
            {
                await billing.DisconnectAsync();
            }


        }

        /// <summary>
        /// Returns the price as LocalizedPrice, a space, then CurrencyCode. For example, "1,99 €"
        /// and "EUR" give "1,99 € EUR". Returns an empty string when not connected, when the store
        /// returns no product, or on any exception.
        /// </summary>
        public static async Task<string> GetPurchaseItemPrice(string productId)
        {
            var billing = CrossInAppBilling.Current;
            // Starts empty so every failure path returns an empty string rather than null.
            var CurrentPrice = "";
            try
            {
                var productIds = new[] { productId };
                var connected = await billing.ConnectAsync();
                if (!connected)
                {

                    //Couldn't connect
                    Debug.Print("Could not connect to the store");
                    return "";
                }

                //try to parse the data to get the price
                var items = await billing.GetProductInfoAsync(ItemType.InAppPurchase, productIds);
                // If several products came back, each pass overwrites the price, so the last one
                // wins.
                foreach (InAppBillingProduct inAppBillingPurchase in items)
                {
                    CurrentPrice = inAppBillingPurchase.LocalizedPrice + " " + inAppBillingPurchase.CurrencyCode;
                }

            }
            catch (InAppBillingPurchaseException purchaseEx)
            {
                Debug.Print("Something went wrong. ");
                Debug.Print(purchaseEx.Message);
            }
            catch (Exception ex)
            {
                Debug.Print("Something went wrong. ");
                Debug.Print(ex.Message);
            }
            finally
            {
                await billing.DisconnectAsync();
            }

            return CurrentPrice;

        }

        /// <summary>
        /// Same as GetPurchaseItemPrice, but queries ItemType.Subscription. An in-app product Id
        /// looked up here gives no match and so an empty string.
        /// </summary>
        public static async Task<string> GetSubscriptionItemPrice(string productId)
        {
            var billing = CrossInAppBilling.Current;
            var CurrentPrice = "";
            try
            {
                var productIds = new[] { productId };
                var connected = await billing.ConnectAsync();
                if (!connected)
                {

                    //Couldn't connect
                    Debug.Print("Could not connect to the store");
                    return "";
                }

                //try to parse the data to get the price
                var items = await billing.GetProductInfoAsync(ItemType.Subscription, productIds);
                foreach (InAppBillingProduct inAppBillingPurchase in items)
                {
                    CurrentPrice = inAppBillingPurchase.LocalizedPrice + " " + inAppBillingPurchase.CurrencyCode;
                }

            }
            catch (InAppBillingPurchaseException purchaseEx)
            {
                Debug.Print("Something went wrong. ");
                Debug.Print(purchaseEx.Message);
            }
            catch (Exception ex)
            {
                Debug.Print("Something went wrong. ");
                Debug.Print(ex.Message);
            }
            finally
            {
                await billing.DisconnectAsync();
            }

            return CurrentPrice;

        }

        /// <summary>
        /// Queries only InAppPurchase items and matches by ProductId, not transaction Id. It
        /// returns the state of the first matching purchase, or Unknown when not connected, not
        /// found or on error.
        /// </summary>
        public static async Task<PurchaseState> WasItemPurchased(string productId)
        {
            var billing = CrossInAppBilling.Current;
            var StateOfPurchase = PurchaseState.Unknown;

            try
            {
                var connected = await billing.ConnectAsync();
                if (!connected)
                {
                    return StateOfPurchase;
                }

                var items = await billing.GetPurchasesAsync(ItemType.InAppPurchase);

                // The null check guards Any, which would throw on a null sequence.
                if (items != null && items.Any(p => p.ProductId == productId))
                {

                    //Find the item, and print the token for testing and cancelling the purchases.
                    foreach (var item in items)
                    {
                        if (item.ProductId == productId)
                        {
                            // Only the first match is used, because the loop breaks right after
                            // it. A consumed item that no longer appears in the store's purchase
                            // list gives Unknown.
                            StateOfPurchase = item.State;
                            Debug.Print("Token = " + item.PurchaseToken);

                            Debug.Print("ID = " + item.Id);

                            Debug.Print("State = " + item.State);

                            Debug.Print("ConsumptionState = " + item.ConsumptionState);

                            break;
                        }

                    }

                }


            }
            catch (InAppBillingPurchaseException purchaseEx)
            {
                Debug.Print("Error: " + purchaseEx.Message);
            }
            catch (Exception ex)
            {
                Debug.Print("Error: " + ex.Message);
            }
            finally
            {
                // Disconnects on every path, including the early return when the connection
                // failed.
                await billing.DisconnectAsync();
            }

            return StateOfPurchase;

        }

    }
}
