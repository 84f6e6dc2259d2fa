// Stand-in for the Android platform (Xamarin.Android API): Build, BuildVersionCodes and Bundle.
using System.Collections.Generic;

namespace Android.OS
{
	public enum BuildVersionCodes
	{
		JellyBean = 16, P = 28
	}

	public static class Build
	{
		public static class VERSION
		{
			/// <summary>Set by the host driver; 28 (Android 9) unless a test chooses otherwise.</summary>
			public static BuildVersionCodes SdkInt { get; internal set; } = BuildVersionCodes.P;
		}
	}

	public class Bundle : Java.Lang.Object
	{
		readonly Dictionary<string, object> _values = new Dictionary<string, object> ();

		public void PutString (string key, string value) { _values [key] = value; }

		public string GetString (string key) { return GetString (key, null); }
		public string GetString (string key, string defaultValue) { return Get (key, defaultValue); }

		T Get<T> (string key, T defaultValue)
		{
			object value;
			// As on Android, a value of another type reads as the default.
			return _values.TryGetValue (key, out value) && value is T ? (T)value : defaultValue;
		}
	}
}
