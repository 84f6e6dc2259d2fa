// A stand-in for the Google Mobile Ads / Play services API (Google.Ads.Mediation.Admob): the AdMob
// adapter class, whose class object keys the network extras of an ad request.
namespace Google.Ads.Mediation.Admob
{
	public class AdMobAdapter
	{
	}
}
