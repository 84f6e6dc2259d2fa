// A stand-in for the Google Mobile Ads / Play services API (Android.Gms.Ads): an ad request made by
// its Builder, keeping the gender, the network extras and the test devices so the host can read them.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Android.Content;
using Android.OS;
using Android.Provider;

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
		readonly HashSet<string> _testDevices;

		AdRequest (Builder builder)
		{
			_gender = builder._gender;
			_networkExtras = new Dictionary<string, Bundle> (builder._networkExtras);
			_testDevices = new HashSet<string> (builder._testDevices);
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
		/// A device is a test device when its id was added to the request: the MD5 hash of its
		/// Android id, in upper-case hex.
		/// </summary>
		public bool IsTestDevice (Context context)
		{
			string androidId = Settings.Secure.GetString (context.ContentResolver, Settings.Secure.AndroidId) ?? "";
			return _testDevices.Contains (Convert.ToHexString (MD5.HashData (Encoding.UTF8.GetBytes (androidId))));
		}

		public class Builder
		{
			internal int _gender = GenderUnknown;
			internal readonly Dictionary<string, Bundle> _networkExtras = new Dictionary<string, Bundle> ();
			internal readonly HashSet<string> _testDevices = new HashSet<string> ();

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

			public Builder AddTestDevice (string deviceId)
			{
				_testDevices.Add (deviceId);
				return this;
			}

			public AdRequest Build ()
			{
				return new AdRequest (this);
			}
		}
	}
}
