/*
 * Platform contract for a native ad view, plus the user consent states and a factory delegate.
 */
using XLib.Native.Views;

namespace XLib.Extras.Ads
{
	public enum AdsConsent
    {
		Unconfirmed,
		ConfirmedAgreed,
		ConfirmedRejected,
		NotRequired,
    }

	public delegate INativeAdsView CreateAdsViewMethod (XAdsView xAdsView);

	public interface INativeAdsView : INativeView
	{
		bool AdsServiceAvailable { get; }
		void InitAds ();
	}
}
