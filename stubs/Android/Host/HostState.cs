// Stand-in for the Android platform (Xamarin.Android API): the device state behind the stand-in
// (display, services, records of toasts, intents and log lines, the shown windows), set by AndroidHost.
using System;
using System.Collections.Generic;
using System.IO;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Net;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Host
{
	internal static class HostState
	{
		static readonly Dictionary<string, SharedPreferences> _preferences = new Dictionary<string, SharedPreferences> ();
		static readonly object _logLock = new object ();

		public static readonly DisplayMetrics Metrics = new DisplayMetrics ();
		public static readonly Configuration Configuration = new Configuration ();
		public static readonly Resources Resources = new Resources (Metrics, Configuration);
		public static readonly ContentResolver ContentResolver = new ContentResolver ();
		public static readonly PackageManager PackageManager = new PackageManager ();
		public static readonly ConnectivityManager ConnectivityManager = new ConnectivityManager ();
		public static readonly WindowManager WindowManager = new WindowManager ();
		public static InputMethodManager InputMethodManager = new InputMethodManager ();

		public static string PackageName = "com.example.app";
		/// <summary>
		/// A fresh random value on each process start here, whereas on Android the ANDROID_ID stays
		/// the same across restarts of the app.
		/// </summary>
		public static string AndroidId = Guid.NewGuid ().ToString ("N").Substring (0, 16);
		public static ConnectivityType? NetworkType;
		public static bool InTouchMode = true;
		public static readonly HashSet<string> ResolvableSchemes = new HashSet<string> { "http", "https", "market", "mailto" };
		public static readonly List<string> Toasts = new List<string> ();
		public static readonly List<Intent> StartedIntents = new List<Intent> ();
		public static readonly List<string> LogLines = new List<string> ();
		/// <summary>Shown windows, bottom first.</summary>
		public static readonly List<Window> Windows = new List<Window> ();

		static HostState ()
		{
			Configure (1080, 1920, 3f, 480);
		}

		/// <summary>Files live under the temp folder, per process and package, so a second start reads what the first wrote.</summary>
		public static string Root { get { return Path.Combine (Path.GetTempPath (), "android-standin-" + Environment.ProcessId, PackageName); } }
		public static string DataRoot { get { return Path.Combine (Root, "data"); } }
		public static string ExternalRoot { get { return Path.Combine (Root, "external"); } }

		public static void Configure (int widthPx, int heightPx, float density, int dpi)
		{
			Metrics.WidthPixels = widthPx;
			Metrics.HeightPixels = heightPx;
			Metrics.Density = density;
			Metrics.ScaledDensity = density * Configuration.FontScale;
			Metrics.DensityDpi = (DisplayMetricsDensity)dpi;
			Metrics.Xdpi = dpi;
			Metrics.Ydpi = dpi;
			// Widths in dp come from the full display size here, while on Android screenWidthDp
			// and screenHeightDp count only the space left after system decorations.
			int widthDp = (int)(widthPx / density), heightDp = (int)(heightPx / density);
			Configuration.ScreenWidthDp = widthDp;
			Configuration.ScreenHeightDp = heightDp;
			Configuration.SmallestScreenWidthDp = Math.Min (widthDp, heightDp);
			Configuration.DensityDpi = dpi;
			Configuration.Orientation = heightPx >= widthPx ? Orientation.Portrait : Orientation.Landscape;
			int shortDp = Math.Min (widthDp, heightDp), longDp = Math.Max (widthDp, heightDp);
			var size = shortDp >= 720 && longDp >= 960 ? ScreenLayout.SizeXlarge
				: shortDp >= 480 && longDp >= 640 ? ScreenLayout.SizeLarge
				: shortDp >= 320 && longDp >= 470 ? ScreenLayout.SizeNormal : ScreenLayout.SizeSmall;
			Configuration.ScreenLayout = (Configuration.ScreenLayout & ~ScreenLayout.SizeMask) | size;
		}

		public static ISharedPreferences GetSharedPreferences (string name)
		{
			lock (_preferences) {
				SharedPreferences preferences;
				if (!_preferences.TryGetValue (name, out preferences))
					_preferences [name] = preferences = new SharedPreferences ();
				return preferences;
			}
		}

		public static void ClearSharedPreferences ()
		{
			lock (_preferences)
				_preferences.Clear ();
		}

		public static void AddLogLine (string line)
		{
			lock (_logLock)
				LogLines.Add (line);
		}

		public static void ShowWindow (Window window)
		{
			window.IsShowing = true;
			if (!Windows.Contains (window))
				Windows.Add (window);
			window.Decor.RequestLayout ();
		}

		public static void HideWindow (Window window)
		{
			window.IsShowing = false;
			Windows.Remove (window);
			var focused = window.Decor.FindFocus ();
			if (focused != null && focused.OnCheckIsTextEditor ())
				InputMethodManager.SoftInputShown = false;
		}

		/// <summary>Forgets the records of one run; preferences and files stay.</summary>
		public static void ResetRun ()
		{
			Toasts.Clear ();
			StartedIntents.Clear ();
			lock (_logLock)
				LogLines.Clear ();
			Windows.Clear ();
			NetworkType = null;
			InTouchMode = true;
			InputMethodManager = new InputMethodManager ();
		}
	}
}
