// A stand-in for the Google Mobile Ads / Play services API (Android.Gms.Ads): a banner view that
// keeps the request it is asked to load and tells its listener on the main thread that the ad has
// loaded.
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.Gms.Ads
{
	public class AdView : ViewGroup
	{
		public AdView (Context context) : base (context)
		{
		}

		public AdSize AdSize { get; set; }

		public string AdUnitId { get; set; }

		public AdListener AdListener { get; set; }

		/// <summary>
		/// The request last given to LoadAd, kept so the host can read it.
		/// </summary>
		public AdRequest Request { get; private set; }

		public bool IsPaused { get; private set; }

		public bool IsDestroyed { get; private set; }

		public void LoadAd (AdRequest request)
		{
			Request = request;
			new Handler (Looper.MainLooper).Post (() => {
				// A banner destroyed before its ad arrives tells no one.
				if (!IsDestroyed && AdListener != null)
				{
					AdListener.OnAdLoaded ();
				}
			});
		}

		public void Pause ()
		{
			IsPaused = true;
		}

		public void Resume ()
		{
			IsPaused = false;
		}

		public void Destroy ()
		{
			IsDestroyed = true;
		}

		protected override void OnLayout (bool changed, int l, int t, int r, int b)
		{
		}
	}
}
