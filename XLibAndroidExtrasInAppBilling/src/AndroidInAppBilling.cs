using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;

using PlayBilling;

using XLib;
using XLib.Extras.InAppBilling;

namespace XLibAndroid.Extras.InAppBilling
{
	/// <summary>
	/// Android implementation of the shared in-app billing interface over the Play billing client.
	/// Every answer arrives on the main looper; each refresh or purchase ends with one BillingEvent.
	/// </summary>
	public class AndroidInAppBilling : INativeInAppBilling
	{
		/// <summary>
		/// Attaches billing for the activity and connects to the service; IabStatus tells the outcome.
		/// </summary>
		public static void OnCreate (Activity activity)
		{
			try
			{
				XInAppBilling.NativeInAppBilling = new AndroidInAppBilling (activity);
			}
			catch (Exception ae)
			{
				XLog.Error (ae);
			}
		}

		Activity _activity;
		BillingClient _billingClient;

		public AndroidInAppBilling (Activity activity)
		{
			_activity = activity;
			XInAppBilling.IabStatus = XInAppBillingStatus.Initialising;
			_billingClient = new BillingClient (activity, OnPurchasesUpdated);
			_billingClient.StartConnection (OnSetupFinished);
		}

		void OnSetupFinished (BillingResult result)
		{
			if (result.ResponseCode == BillingResponseCode.Ok)
			{
				XInAppBilling.IabStatus = XInAppBillingStatus.Initialised;
			}
			else
			{
				XLog.Warning ("{0}: setup failed: {1} {2}", XInAppBilling.Cat, result.ResponseCode, result.DebugMessage);
				XInAppBilling.IabStatus = XInAppBillingStatus.Failed;
			}
		}

		/// <summary>
		/// Asks for the details of XInAppBilling.ProductIds, then for the purchases among them.
		/// </summary>
		public void RefreshInventoryAsync ()
		{
			var productIds = XInAppBilling.ProductIds.ToList ();
			XInAppBilling.AvailableItemsStatus = XInAppBillingStatus.Initialising;
			XInAppBilling.PurchasedItemsStatus = XInAppBillingStatus.Initialising;

			_billingClient.QueryProductDetails (productIds, (detailsResult, details) => {
				string error = null;
				if (detailsResult.ResponseCode == BillingResponseCode.Ok)
				{
					XInAppBilling.AvailableItems = details.Select (d => new XInAppBillingItem {
						ProductId = d.ProductId,
						Title = d.Title,
						Description = d.Description,
						Price = d.FormattedPrice,
					}).ToList ();
					XInAppBilling.AvailableItemsStatus = XInAppBillingStatus.Initialised;
				}
				else
				{
					error = Describe (detailsResult);
					XInAppBilling.AvailableItemsStatus = XInAppBillingStatus.Failed;
				}

				_billingClient.QueryPurchases ((purchasesResult, purchases) => {
					if (purchasesResult.ResponseCode == BillingResponseCode.Ok)
					{
						XInAppBilling.PurchasedItems = purchases
							.Where (p => productIds.Contains (p.ProductId))
							.Select (p => new XInAppBillingItem {
								ProductId = p.ProductId,
								OrderId = p.OrderId,
								PurchaseTime = p.PurchaseTime,
								PurchaseData = p.OriginalJson,
							}).ToList ();
						XInAppBilling.PurchasedItemsStatus = XInAppBillingStatus.Initialised;
					}
					else
					{
						error = error ?? Describe (purchasesResult);
						XInAppBilling.PurchasedItemsStatus = XInAppBillingStatus.Failed;
					}
					XInAppBilling.RaiseBillingEvent (new XInAppBillingEventArgs (error));
				});
			});
		}

		/// <summary>
		/// Starts the purchase flow for the product; its outcome arrives in OnPurchasesUpdated.
		/// </summary>
		public void PurchaseAsync (string productId)
		{
			_billingClient.QueryProductDetails (new[] { productId }, (result, details) => {
				string error = null;
				if (result.ResponseCode != BillingResponseCode.Ok)
				{
					error = Describe (result);
				}
				else if (details.Count == 0)
				{
					error = "Product not offered: " + productId;
				}
				else
				{
					var launched = _billingClient.LaunchBillingFlow (_activity, details[0]);
					if (launched.ResponseCode != BillingResponseCode.Ok)
						error = Describe (launched);
				}
				if (error != null)
				{
					XInAppBilling.RaiseBillingEvent (new XInAppBillingEventArgs (error));
				}
			});
		}

		/// <summary>
		/// A paid purchase is read back with a refresh, which raises the BillingEvent; anything
		/// else leaves PurchasedItems as it was and raises the BillingEvent with the error.
		/// </summary>
		void OnPurchasesUpdated (BillingResult result, IList<Purchase> purchases)
		{
			if (result.ResponseCode == BillingResponseCode.Ok)
			{
				RefreshInventoryAsync ();
			}
			else
			{
				XInAppBilling.RaiseBillingEvent (new XInAppBillingEventArgs (Describe (result)));
			}
		}

		static string Describe (BillingResult result)
		{
			return String.Format ("{0}: {1}", result.ResponseCode, result.DebugMessage);
		}
	}
}
