/*
 * Supplies XLib's platform services on Android from one Activity: device and display facts, text
 * measurement through AndroidGraphics paints, settings kept in SharedPreferences, storage folders,
 * logging, the soft keyboard, and opening URIs with view intents. AndroidPlatform owns one
 * AndroidFileSystem built from the same Activity. AppSettings makes a new AndroidSettings on each
 * call. AndroidSettings reads straight from the preferences but gathers writes in a lazily opened
 * editor. Commit applies that editor and drops it, either after every write or when the caller
 * chooses.
 */
using System;
using System.Drawing;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.Provider;
using Android.Util;
using Android.Views.InputMethods;

using XLib;
using XLib.Drawing;
using XLib.Native;
using XLibAndroid.Drawing;

namespace XLibAndroid.Native
{
	/// <summary>
	/// XLib's platform services on Android, made from the app's Activity.
	/// </summary>
	public class AndroidPlatform : NativePlatform
	{
		/// <summary>
		/// Every message from LogMessage goes to logcat under this one tag, whatever its level.
		/// </summary>
		const string LogTag = "XLib";

		Activity _activity;
		AndroidFileSystem _fileSystem;

		public AndroidPlatform (Activity activity)
		{
			_activity = activity;
			_fileSystem = new AndroidFileSystem (activity);
		}

		public Context Context
		{
			get { return _activity; }
		}

		public override NativeFileSystem NativeFileSystem
		{
			get { return _fileSystem; }
		}

		public override string PlatformOS
		{
			get { return "Android"; }
		}

		public override string DeviceId
		{
			// Read from the system on each access; nothing is cached here.
			get { return Settings.Secure.GetString (_activity.ContentResolver, Settings.Secure.AndroidId); }
		}

		/// <summary>
		/// Settings are kept in the SharedPreferences named "company.app".
		/// </summary>
		public override ISettings AppSettings (bool autoCommitChanges, string appShortName, string appCompanyName)
		{
			// The file is named "company.app", so company "Example" and app "XLibExample" give
			// "Example.XLibExample". A null name part concatenates as empty, giving for example
			// ".XLibExample". Private mode keeps the file to this app.
			var prefs = _activity.GetSharedPreferences (appCompanyName + "." + appShortName, FileCreationMode.Private);
			return new AndroidSettings (prefs, autoCommitChanges);
		}

		float Density
		{
			get { return _activity.Resources.DisplayMetrics.Density; }
		}

		public override XFontMetrics GetFontMetrics (XFont xfont)
		{
			var paint = AndroidGraphics.TextPaint (xfont, Density);
			var fm = paint.GetFontMetrics ();
			// Android's FontMetrics ascent is negative because it lies above the baseline, so it
			// is negated below to give a positive Ascent.
			return new XFontMetrics
			{
				NativeName = xfont.Name,
				SizeInPoints = xfont.Size,
				LineSpacing = AndroidGraphics.LineHeight (paint),
				Ascent = -fm.Ascent,
				Descent = fm.Descent,
			};
		}

		/// <summary>
		/// The widest line by the number of lines; see AndroidGraphics.WrapLines for the breaks.
		/// </summary>
		public override Size MeasureText (XFont xfont, string text, int availableWidth, bool wordWrap)
		{
			var paint = AndroidGraphics.TextPaint (xfont, Density);
			var lines = AndroidGraphics.WrapLines (paint, text, availableWidth, wordWrap);
			float width = 0;
			foreach (string line in lines)
			{
				width = Math.Max (width, paint.MeasureText (line));
			}
			// Both sizes round up. Line widths of 101.2 and 87 give a width of 102; three lines at
			// a line height of 19.5 give 58.5, so the height is 59. When WrapLines returns no
			// lines, the size is 0x0.
			return new Size ((int)Math.Ceiling (width), (int)Math.Ceiling (lines.Count * AndroidGraphics.LineHeight (paint)));
		}

		public override XGraphicsPath NewGraphicsPath ()
		{
			return new AndroidGraphicsPath ();
		}

		public override XBitmap NewBitmap ()
		{
			return new AndroidBitmap ();
		}

		public override bool IsNetworkAvailable ()
		{
			var connectivity = (ConnectivityManager)_activity.GetSystemService (Context.ConnectivityService);
			var network = connectivity.ActiveNetworkInfo;
			// ActiveNetworkInfo is null when there is no default network, which gives false here
			// instead of an exception.
			return network != null && network.IsConnected;
		}

		public override void LogMessage (XLogLevel logLevel, string message)
		{
			// Error and any level not listed here go to Log.Error.
			switch (logLevel)
			{
				case XLogLevel.Debug:
					Log.Debug (LogTag, message);
					break;
				case XLogLevel.Info:
					Log.Info (LogTag, message);
					break;
				case XLogLevel.Warning:
					Log.Warn (LogTag, message);
					break;
				default:
					Log.Error (LogTag, message);
					break;
			}
		}

		public override void HideSoftKeyboard ()
		{
			var view = _activity.CurrentFocus;
			var inputMethodManager = _activity.GetSystemService (Context.InputMethodService) as InputMethodManager;
			// Hiding needs the focused view's window token, so nothing is hidden when no view has
			// focus.
			if (view != null && inputMethodManager != null)
			{
				inputMethodManager.HideSoftInputFromWindow (view.WindowToken, 0);
			}
		}

		public override bool SupportsViewAppMarketPage
		{
			get { return true; }
		}

		/// <summary>
		/// Opens the app's page in the market app.
		/// </summary>
		public override void ViewAppMarketPage ()
		{
			// Uses the same view-intent path as any URI; the store app that is installed handles
			// the market scheme.
			OpenWithDefaultApp ("market://details?id=" + _activity.PackageName);
		}

		public override bool SupportsOpenWithDefaultApp (string uri)
		{
			// Null or empty URIs give false before any parsing. Otherwise the result is true only
			// when some installed activity resolves a view intent for the URI.
			return !string.IsNullOrEmpty (uri)
				&& new Intent (Intent.ActionView, Android.Net.Uri.Parse (uri)).ResolveActivity (_activity.PackageManager) != null;
		}

		public override void OpenWithDefaultApp (string uri)
		{
			var intent = new Intent (Intent.ActionView, Android.Net.Uri.Parse (uri));
			// Starting an intent that no activity can handle throws ActivityNotFoundException;
			// SupportsOpenWithDefaultApp makes that check in advance.
			_activity.StartActivity (intent);
		}
	}

	/// <summary>
	/// Private storage is the app's files folder, public storage its external files folder.
	/// </summary>
	public class AndroidFileSystem : NativeFileSystem
	{
		Context _context;

		public AndroidFileSystem (Context context)
		{
			_context = context;
		}

		public override string PrivateAppStoragePath
		{
			get { return _context.FilesDir.AbsolutePath; }
		}

		public override string PublicAppStoragePath
		{
			// GetExternalFilesDir gives the top-level external files folder for null. It gives
			// null when shared storage is not available, and then AbsolutePath throws
			// NullReferenceException.
			get { return _context.GetExternalFilesDir (null).AbsolutePath; }
		}
	}

	/// <summary>
	/// ISettings over SharedPreferences. With autoCommitChanges each write is applied at once;
	/// otherwise writes gather in one editor until Commit.
	/// </summary>
	public class AndroidSettings : ISettings
	{
		ISharedPreferences _prefs;
		bool _autoCommit;
		/// <summary>
		/// Null while no writes are pending. The first Set opens it, and Commit clears it.
		/// </summary>
		ISharedPreferencesEditor _editor;

		public AndroidSettings (ISharedPreferences prefs, bool autoCommitChanges)
		{
			_prefs = prefs;
			_autoCommit = autoCommitChanges;
		}

		ISharedPreferencesEditor Editor
		{
			get
			{
				// One editor is reused across writes, so a later Commit applies all of them
				// together.
				if (_editor == null)
				{
					_editor = _prefs.Edit ();
				}
				return _editor;
			}
		}

		void Written ()
		{
			// With auto-commit, every Set applies its single change before returning.
			if (_autoCommit)
			{
				Commit ();
			}
		}

		public void Commit ()
		{
			if (_editor != null)
			{
				// Apply updates the in-memory preferences at once and writes to disk in the
				// background. Clearing the field makes the next Set open a fresh editor.
				_editor.Apply ();
				_editor = null;
			}
		}

		public bool Contains (string valueName)
		{
			// Reads go to the preferences, not the editor. Without auto-commit, values set since
			// the last Commit are not seen by Contains or the getters.
			return _prefs.Contains (valueName);
		}

		public bool GetBoolean (string valueName, bool defaultValue = false)
		{
			// A key stored with a different type makes Android's getter throw ClassCastException
			// instead of returning the default.
			return _prefs.GetBoolean (valueName, defaultValue);
		}

		public float GetFloat (string valueName, float defaultValue = 0.0f)
		{
			return _prefs.GetFloat (valueName, defaultValue);
		}

		public int GetInt (string valueName, int defaultValue = 0)
		{
			return _prefs.GetInt (valueName, defaultValue);
		}

		public long GetLong (string valueName, long defaultValue = 0)
		{
			return _prefs.GetLong (valueName, defaultValue);
		}

		public string GetString (string valueName, string defaultValue = null)
		{
			return _prefs.GetString (valueName, defaultValue);
		}

		public void SetBoolean (string valueName, bool newValue)
		{
			Editor.PutBoolean (valueName, newValue);
			Written ();
		}

		public void SetFloat (string valueName, float newValue)
		{
			Editor.PutFloat (valueName, newValue);
			Written ();
		}

		public void SetInt (string valueName, int newValue)
		{
			Editor.PutInt (valueName, newValue);
			Written ();
		}

		public void SetLong (string valueName, long newValue)
		{
			Editor.PutLong (valueName, newValue);
			Written ();
		}

		public void SetString (string valueName, string newValue)
		{
			Editor.PutString (valueName, newValue);
			Written ();
		}
	}
}
