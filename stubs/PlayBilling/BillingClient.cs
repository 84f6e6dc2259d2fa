// A stand-in for the Google Play billing service, as a small billing client in its shape. It
// answers unpaid: it offers whatever products are asked for, with details made from their ids, and
// owns none; a purchase flow always ends as not paid. Only a test's own MarkPurchased call makes a
// product owned. Every answer arrives later on the Android main looper, as on a device.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;

namespace PlayBilling
{
	public enum BillingResponseCode
	{
		Ok,
		UserCanceled,
		ServiceDisconnected,
		BillingUnavailable,
	}

	public class BillingResult
	{
		public BillingResponseCode ResponseCode { get; }
		public string DebugMessage { get; }

		internal BillingResult (BillingResponseCode responseCode, string debugMessage = "")
		{
			ResponseCode = responseCode;
			DebugMessage = debugMessage;
		}
	}

	public class ProductDetails
	{
		public string ProductId { get; internal set; }
		public string Title { get; internal set; }
		public string Description { get; internal set; }
		public string FormattedPrice { get; internal set; }
	}

	public class Purchase
	{
		public string ProductId { get; internal set; }
		public string OrderId { get; internal set; }
		public DateTime PurchaseTime { get; internal set; }
		public string OriginalJson { get; internal set; }
	}

	public class BillingClient
	{
		static readonly List<Purchase> _owned = new List<Purchase> ();

		/// <summary>
		/// False makes the service absent: connecting answers BillingUnavailable.
		/// </summary>
		public static bool IsServiceAvailable = true;

		/// <summary>
		/// For a test only: the store then owns the product, as if it had been paid for.
		/// </summary>
		public static void MarkPurchased (string productId)
		{
			lock (_owned) {
				_owned.Add (new Purchase {
					ProductId = productId,
					OrderId = "order." + productId,
					PurchaseTime = DateTime.UtcNow,
					OriginalJson = "{\"productId\":\"" + productId + "\"}",
				});
			}
		}

		/// <summary>
		/// For a test only: the store owns nothing again and the service is there.
		/// </summary>
		public static void Reset ()
		{
			lock (_owned)
				_owned.Clear ();
			IsServiceAvailable = true;
		}

		readonly Handler _mainHandler = new Handler (Looper.MainLooper);
		readonly Action<BillingResult, IList<Purchase>> _purchasesUpdated;
		bool _isReady;

		/// <summary>
		/// purchasesUpdated receives the outcome of every purchase flow.
		/// </summary>
		public BillingClient (Context context, Action<BillingResult, IList<Purchase>> purchasesUpdated)
		{
			_purchasesUpdated = purchasesUpdated;
		}

		public void StartConnection (Action<BillingResult> setupFinished)
		{
			var available = IsServiceAvailable;
			Post (() => {
				_isReady = available;
				setupFinished (available
					? new BillingResult (BillingResponseCode.Ok)
					: new BillingResult (BillingResponseCode.BillingUnavailable, "Billing service is not available"));
			});
		}

		public void QueryProductDetails (IList<string> productIds, Action<BillingResult, IList<ProductDetails>> listener)
		{
			var ids = productIds.ToArray ();
			Post (() => {
				if (!_isReady) {
					listener (Disconnected (), new ProductDetails[0]);
					return;
				}
				listener (new BillingResult (BillingResponseCode.Ok), ids.Select (id => new ProductDetails {
					ProductId = id,
					Title = id,
					Description = "Product " + id,
					FormattedPrice = "0.99",
				}).ToList ());
			});
		}

		public void QueryPurchases (Action<BillingResult, IList<Purchase>> listener)
		{
			Post (() => {
				if (!_isReady) {
					listener (Disconnected (), new Purchase[0]);
					return;
				}
				List<Purchase> owned;
				lock (_owned)
					owned = _owned.ToList ();
				listener (new BillingResult (BillingResponseCode.Ok), owned);
			});
		}

		/// <summary>
		/// The flow is started at once; its outcome, never paid, reaches purchasesUpdated later.
		/// </summary>
		public BillingResult LaunchBillingFlow (Activity activity, ProductDetails productDetails)
		{
			if (!_isReady)
				return Disconnected ();
			Post (() => _purchasesUpdated (new BillingResult (BillingResponseCode.UserCanceled, "The purchase was not paid"), null));
			return new BillingResult (BillingResponseCode.Ok);
		}

		static BillingResult Disconnected ()
		{
			return new BillingResult (BillingResponseCode.ServiceDisconnected, "Billing service is not connected");
		}

		void Post (Action action)
		{
			_mainHandler.Post (action);
		}
	}
}
