// A stand-in for the Google Mobile Ads / Play services API (Android.Gms.Ads): the listener that an
// AdView tells when its ad has loaded.
namespace Android.Gms.Ads
{
	public abstract class AdListener
	{
		public virtual void OnAdLoaded ()
		{
		}
	}
}
