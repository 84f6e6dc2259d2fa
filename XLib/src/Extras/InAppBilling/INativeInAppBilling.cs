/*
 * Platform in-app billing contract and its initialisation states.
 */
using XLib.Native.Views;

namespace XLib.Extras.InAppBilling
{
	public interface INativeInAppBilling
	{
		void RefreshInventoryAsync();
		void PurchaseAsync (string productId);
	}

	public enum XInAppBillingStatus
	{
		Uninitialised = 0,
		Initialising,
		Initialised,
		Failed,
	}
}
