/*
 * Keeps shared static state for in-app purchases and forwards purchase and refresh requests to the
 * platform implementation set on NativeInAppBilling. Init stores the public key and product ids.
 * RaiseBillingEvent relays finished refreshes and purchases to BillingEvent subscribers, and
 * IsPurchased reads PurchasedItems. When the device resumes while IabStatus is Initialised, the
 * inventory is refreshed again. Purchase and refresh requests do nothing while no native
 * implementation is set.
 */
namespace XLib.Extras.InAppBilling
{
    using System;
    using System.Collections.Generic;
    using XLib;

    public static class XInAppBilling
    {
        public static string Cat;
        public static string Base64EncodedPublicKey = null;
        public static List<string> ProductIds = new List<string>();

        private static INativeInAppBilling _nativeInAppBilling = null;
        public static INativeInAppBilling NativeInAppBilling
        {
            get
            {
                return _nativeInAppBilling;
            }
            set
            {
                _nativeInAppBilling = value;
            }
        }

        public static List<XInAppBillingItem> PurchasedItems = new List<XInAppBillingItem>();
        public static List<XInAppBillingItem> AvailableItems = new List<XInAppBillingItem>();

        /// <summary>
        /// Status of IAB connection.
        /// <para><see cref="Exception"/> is used for unexpected failed.</para>
        /// <para><see cref="Closed"/> is implemented but has not been tested.</para>
        /// </summary>
        public static XInAppBillingStatus IabStatus { get; set; }

        /// <summary>
        /// Helper member for error checking, set to match method name.
        /// </summary>
        public static XInAppBillingStatus PurchasedItemsStatus { get; set; }

        /// <summary>
        /// Helper member for error checking, set to match method name.
        /// </summary>
        public static XInAppBillingStatus AvailableItemsStatus { get; set; }

        static XInAppBilling()
        {
            Cat = "InAppBilling";

            IabStatus = XInAppBillingStatus.Uninitialised;
            PurchasedItemsStatus = XInAppBillingStatus.Uninitialised;
            AvailableItemsStatus = XInAppBillingStatus.Uninitialised;

            // The static constructor runs once, so this handler is attached once. It acts only
            // after IabStatus reaches Initialised.
            XPlatform.DeviceResume += Instance_DeviceResume;
        }

        public static void Init(string base64EncodedPublicKey, string[] productIds)
        {
            Base64EncodedPublicKey = base64EncodedPublicKey;

            // Clearing first means a repeated Init replaces the product list instead of appending
            // to it. A null productIds array makes AddRange throw after the list has already been
            // cleared.
            ProductIds.Clear();
            ProductIds.AddRange(productIds);
        }

        private static void Instance_DeviceResume()
        {
            // Refreshing only in the Initialised state keeps resume from calling the native side
            // before billing is set up. Any other status leaves the inventory as it was.
            if (IabStatus == XInAppBillingStatus.Initialised)
            {
                RefreshInventoryAsync();
            }
        }

        public static event EventHandler<XInAppBillingEventArgs> BillingEvent;

        /// <summary>
        /// Called by the native billing when a refresh or a purchase has finished.
        /// </summary>
        public static void RaiseBillingEvent(XInAppBillingEventArgs e)
        {
            // The sender is null because the class is static. With no subscribers, the
            // null-conditional call does nothing.
            BillingEvent?.Invoke(null, e);
        }

        public static void BeginPurchaseAsync(string productId)
        {
            if (NativeInAppBilling != null)
            {
                NativeInAppBilling.PurchaseAsync(productId);
            }
        }

        public static void RefreshInventoryAsync()
        {
            if (NativeInAppBilling != null)
            {
                NativeInAppBilling.RefreshInventoryAsync();
            }
        }

        public static bool IsPurchased(string productId)
        {
            // The public field is read once into a local, so the loop keeps reading the same list
            // even if the field is reassigned. The null check covers the field having been set to
            // null.
            var purchasedItems = PurchasedItems;
            if (purchasedItems == null)
            {
                return false;
            }

            // Linear scan with exact, case-sensitive string equality that returns on the first
            // match, so duplicate entries do no harm. A null productId matches only items whose
            // ProductId is null.
            foreach (var item in purchasedItems)
            {
                if (item.ProductId == productId)
                {
                    return true;
                }
            }
            return false;
        }
    }

    public class XInAppBillingEventArgs : EventArgs
    {
        private string errorMessage = null;

        public XInAppBillingEventArgs(string errorMessage = null)
        {
            this.errorMessage = errorMessage;
        }

        public string ErrorMessage
        {
            get
            {
                return errorMessage;
            }
        }

        public bool HasErrorMessage
        {
            get
            {
                // A null message and an empty message both count as no error.
                return !String.IsNullOrEmpty(ErrorMessage);
            }
        }
    }

    public class XInAppBillingItem
    {
        public string ProductId;
        public string Title;
        public string Description;
        public string Price;
        public string OrderId;
        public DateTime PurchaseTime;
        public string PurchaseData;
        public XLib.Drawing.XBitmap Icon;

        /// <summary>
        /// Picks the most specific form available: purchase data first, then order id with purchase
        /// time, otherwise the catalogue fields. Example: ProductId "a" and OrderId "o1" with no
        /// PurchaseData gives "[a] o1 " followed by the time.
        /// </summary>
        public override string ToString()
        {
            if (PurchaseData != null)
            {
                return String.Format("[{0}] {1}", ProductId, PurchaseData);
            }
            if (OrderId != null)
            {
                return String.Format("[{0}] {1} {2}", ProductId, OrderId, PurchaseTime);
            }
            return String.Format("[{0}] '{1}' '{2}' '{3}'", ProductId, Price, Title, Description);
        }
    }
}
