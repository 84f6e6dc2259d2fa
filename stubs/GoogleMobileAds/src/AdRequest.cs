// A stand-in for the Google Mobile Ads / Play services API (Android.Gms.Ads): an ad request made by
// its Builder, keeping the gender and the network extras so the host can read them.
using System.Collections.Generic;
using Android.Content;
using Android.OS;

namespace Android.Gms.Ads
{
	public class AdRequest
	{
		public const int GenderUnknown = 0;
		public const int GenderMale = 1;
		public const int GenderFemale = 2;

		readonly int _gender;
		// Keyed by the adapter's class name, since each Class.FromType gives a new class object.
		readonly Dictionary<string, Bundle> _networkExtras;

		AdRequest (Builder builder)
		{
			_gender = builder._gender;
			_networkExtras = new Dictionary<string, Bundle> (builder._networkExtras);
		}

		public int Gender
		{
			get { return _gender; }
		}

		/// <summary>
		/// The extras added for the adapter class, or null when none were.
		/// </summary>
		public Bundle GetNetworkExtrasBundle (Java.Lang.Class adapterClass)
		{
			Bundle extras;
			return _networkExtras.TryGetValue (adapterClass.Name, out extras) ? extras : null;
		}

		/// <summary>
		/// A device is a test device when its id was added to the request; this Builder has no way
		/// to add one (AndroidAdsView adds none), so no device is.
		/// </summary>
		public bool IsTestDevice (Context context)
		{
			return false;
		}

		public class Builder
		{
			internal int _gender = GenderUnknown;
			internal readonly Dictionary<string, Bundle> _networkExtras = new Dictionary<string, Bundle> ();

			public Builder SetGender (int gender)
			{
				_gender = gender;
				return this;
			}

			public Builder AddNetworkExtrasBundle (Java.Lang.Class adapterClass, Bundle networkExtras)
			{
				_networkExtras[adapterClass.Name] = networkExtras;
				return this;
			}

			public AdRequest Build ()
			{
				return new AdRequest (this);
			}
		}
	}
}
