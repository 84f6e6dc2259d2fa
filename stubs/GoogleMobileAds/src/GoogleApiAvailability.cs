// A stand-in for the Google Mobile Ads / Play services API (Android.Gms.Common): only the members
// that AndroidAdsView calls, with plain behaviour.
using Android.Content;

namespace Android.Gms.Common
{
	public class ConnectionResult
	{
		public const int Success = 0;
		public const int ServiceMissing = 1;
	}

	public class GoogleApiAvailability
	{
		/// <summary>
		/// Play services are there unless the host says they are missing.
		/// </summary>
		public static bool ServicesMissing;

		static readonly GoogleApiAvailability _instance = new GoogleApiAvailability ();

		public static GoogleApiAvailability Instance
		{
			get { return _instance; }
		}

		public int IsGooglePlayServicesAvailable (Context context)
		{
			return ServicesMissing ? ConnectionResult.ServiceMissing : ConnectionResult.Success;
		}
	}
}
