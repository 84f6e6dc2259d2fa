// Stand-in for the Android platform (Xamarin.Android API): Context, Resources and Configuration,
// all answering from the host driver's state.
using System;
using System.IO;
using Android.Content.PM;
using Android.Content.Res;
using Android.Host;
using Android.OS;
using Android.Util;

namespace Android.Content
{
	public enum FileCreationMode
	{
		Private = 0
	}

	public abstract class Context : Java.Lang.Object
	{
		public const string InputMethodService = "input_method";
		public const string ConnectivityService = "connectivity";
		public const string WindowService = "window";

		public virtual Resources Resources { get { return HostState.Resources; } }
		public virtual string PackageName { get { return HostState.PackageName; } }
		public virtual ContentResolver ContentResolver { get { return HostState.ContentResolver; } }
		public virtual PackageManager PackageManager { get { return HostState.PackageManager; } }

		public virtual Java.Lang.Object GetSystemService (string name)
		{
			switch (name) {
			// Only these three names are served; any other name, such as a clipboard or audio
			// service that Android provides, gives null in this stub.
			case InputMethodService: return HostState.InputMethodManager;
			case ConnectivityService: return HostState.ConnectivityManager;
			case WindowService: return HostState.WindowManager;
			default: return null;
			}
		}

		public virtual ISharedPreferences GetSharedPreferences (string name, FileCreationMode mode)
		{
			return HostState.GetSharedPreferences (name ?? "null");
		}

		Java.IO.File Folder (string path)
		{
			Directory.CreateDirectory (path);
			return new Java.IO.File (path);
		}

		public virtual Java.IO.File FilesDir { get { return Folder (Path.Combine (HostState.DataRoot, "files")); } }

		public virtual Java.IO.File GetExternalFilesDir (string type)
		{
			var path = Path.Combine (HostState.ExternalRoot, "files");
			return Folder (string.IsNullOrEmpty (type) ? path : Path.Combine (path, type));
		}

		/// <summary>Recorded by the host (the stand-in starts no other activity).</summary>
		public virtual void StartActivity (Intent intent)
		{
			// A set component is never checked, while Android throws ActivityNotFoundException
			// when no such activity exists.
			if (intent.Component == null && intent.ResolveActivity (PackageManager) == null)
				throw new ActivityNotFoundException ("No Activity found to handle " + intent);
			HostState.StartedIntents.Add (intent);
		}
	}

	public class ActivityNotFoundException : Java.Lang.RuntimeException
	{
		public ActivityNotFoundException (string message) : base (message) { }
	}

	public class ContentResolver : Java.Lang.Object
	{
		internal ContentResolver ()
		{
		}
	}

	public class ComponentName : Java.Lang.Object
	{
		public ComponentName (string pkg, string cls)
		{
			PackageName = pkg;
			ClassName = cls;
		}

		public string PackageName { get; private set; }
		public string ClassName { get; private set; }

		public override string ToString () { return "ComponentInfo{" + PackageName + "/" + ClassName + "}"; }
	}
}

namespace Android.Content.PM
{
	/// <summary>Resolves intents against the URI schemes the host says have an app (http, https, market and mailto unless changed).</summary>
	public class PackageManager : Java.Lang.Object
	{
		internal PackageManager ()
		{
		}
	}
}

namespace Android.Content.Res
{
	public enum Orientation
	{
		Portrait = 1, Landscape = 2
	}

	[Flags]
	public enum ScreenLayout
	{
		SizeSmall = 1, SizeNormal = 2, SizeLarge = 3, SizeXlarge = 4, SizeMask = 15
	}

	public class Configuration : Java.Lang.Object
	{
		public Orientation Orientation;
		public int ScreenWidthDp;
		public int ScreenHeightDp;
		public int SmallestScreenWidthDp;
		public int DensityDpi;
		public float FontScale = 1;
		public ScreenLayout ScreenLayout;
	}

	public class Resources : Java.Lang.Object
	{
		readonly DisplayMetrics _metrics;
		readonly Configuration _configuration;

		internal Resources (DisplayMetrics metrics, Configuration configuration)
		{
			_metrics = metrics;
			_configuration = configuration;
		}

		public DisplayMetrics DisplayMetrics { get { return _metrics; } }

		/// <summary>The framework strings of the ids the backend uses, as in Android's English strings.</summary>
		public string GetString (int id)
		{
			// Only these four ids are known; any other framework string id throws here, though
			// Android has it.
			switch (id) {
			case Android.Resource.String.Ok: return "OK";
			case Android.Resource.String.Cancel: return "Cancel";
			// android.R.string.yes and no read "OK" and "Cancel" in Android's own strings.
			case Android.Resource.String.Yes: return "OK";
			case Android.Resource.String.No: return "Cancel";
			default: throw new NotFoundException ("String resource ID #0x" + id.ToString ("x"));
			}
		}

		public class NotFoundException : Java.Lang.RuntimeException
		{
			public NotFoundException (string message) : base (message) { }
		}
	}
}
