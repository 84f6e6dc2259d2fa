// Stand-in for the Android platform (Xamarin.Android API): Build, BuildVersionCodes and Bundle.
using System.Collections.Generic;

namespace Android.OS
{
	public enum BuildVersionCodes
	{
		Base = 1, Base11 = 2, Cupcake = 3, Donut = 4, Eclair = 5, Eclair01 = 6, EclairMr1 = 7,
		Froyo = 8, Gingerbread = 9, GingerbreadMr1 = 10, Honeycomb = 11, HoneycombMr1 = 12,
		HoneycombMr2 = 13, IceCreamSandwich = 14, IceCreamSandwichMr1 = 15, JellyBean = 16,
		JellyBeanMr1 = 17, JellyBeanMr2 = 18, Kitkat = 19, KitkatWatch = 20, Lollipop = 21,
		LollipopMr1 = 22, M = 23, N = 24, NMr1 = 25, O = 26, OMr1 = 27, P = 28, Q = 29, R = 30,
		S = 31, SV2 = 32, Tiramisu = 33, UpsideDownCake = 34
	}

	public static class Build
	{
		public static string Manufacturer { get { return "XLib"; } }
		public static string Model { get { return "Android stand-in"; } }
		public static string Device { get { return "standin"; } }

		public static class VERSION
		{
			/// <summary>Set by the host driver; 28 (Android 9) unless a test chooses otherwise.</summary>
			public static BuildVersionCodes SdkInt { get; internal set; } = BuildVersionCodes.P;
			public static string Release { get { return ((int)SdkInt).ToString (); } }
		}
	}

	public class Bundle : Java.Lang.Object
	{
		readonly Dictionary<string, object> _values = new Dictionary<string, object> ();

		public bool ContainsKey (string key) { return _values.ContainsKey (key); }
		public void Remove (string key) { _values.Remove (key); }
		public ICollection<string> KeySet () { return _values.Keys; }
		public int Size () { return _values.Count; }
		public bool IsEmpty { get { return _values.Count == 0; } }

		public void PutString (string key, string value) { _values [key] = value; }
		public void PutInt (string key, int value) { _values [key] = value; }
		public void PutLong (string key, long value) { _values [key] = value; }
		public void PutFloat (string key, float value) { _values [key] = value; }
		public void PutBoolean (string key, bool value) { _values [key] = value; }
		public void PutBundle (string key, Bundle value) { _values [key] = value; }

		public string GetString (string key) { return GetString (key, null); }
		public string GetString (string key, string defaultValue) { return Get (key, defaultValue); }
		public int GetInt (string key, int defaultValue = 0) { return Get (key, defaultValue); }
		public long GetLong (string key, long defaultValue = 0) { return Get (key, defaultValue); }
		public float GetFloat (string key, float defaultValue = 0) { return Get (key, defaultValue); }
		public bool GetBoolean (string key, bool defaultValue = false) { return Get (key, defaultValue); }
		public Bundle GetBundle (string key) { return Get<Bundle> (key, null); }

		T Get<T> (string key, T defaultValue)
		{
			object value;
			// As on Android, a value of another type reads as the default.
			return _values.TryGetValue (key, out value) && value is T ? (T)value : defaultValue;
		}
	}
}
