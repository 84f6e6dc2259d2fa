/*
 * Backs XLib's platform-neutral views with Android widgets that are all bound to one Activity.
 * Each Create method wraps its XLib view in the matching Android class, built on that Activity.
 * The Activity's display metrics supply dpi, pixel scaling, the interface idiom and the
 * orientation; dpi and scaling are set only in Init. The app view sits in a host control, which is
 * made and set as the Activity's content on the first assignment and reused after that.
 */
using System;

using Android.App;
using Android.Widget;

using XLib;
using XLib.Native;
using XLib.Native.Views;
using XLib.Views;
using XLibAndroid.Controls;
using XLibAndroid.Native.Views;

namespace XLibAndroid.Native
{
	/// <summary>
	/// Makes the Android views behind XLib's views, and shows the app's view as the Activity's
	/// content.
	/// </summary>
	public class AndroidNativeViews : NativeViews
	{
		Activity _activity;
		XViewHostControl _appViewHost;

		public AndroidNativeViews (Activity activity)
		{
			_activity = activity;
		}

		/// <summary>
		/// Reads the display's dpi and density.
		/// </summary>
		public override void Init ()
		{
			var metrics = _activity.Resources.DisplayMetrics;
			XDpi = metrics.Xdpi;
			YDpi = metrics.Ydpi;
			DevicePixelScaling = metrics.Density;
		}

		/// <summary>
		/// A tablet has a smallest width of 600 dp or more.
		/// </summary>
		public override XUserInterfaceIdiom UserInterfaceIdiom
		{
			get
			{
				var metrics = _activity.Resources.DisplayMetrics;
				// Smallest side in dp. A 1080x1920 screen at density 3 gives 1080 / 3 = 360 dp, a
				// Phone; a 1600x2560 screen at density 2 gives 800 dp, a Tablet. Taking the
				// smaller side keeps the answer the same across rotation.
				float smallestWidthDp = Math.Min (metrics.WidthPixels, metrics.HeightPixels) / metrics.Density;
				return smallestWidthDp >= 600 ? XUserInterfaceIdiom.Tablet : XUserInterfaceIdiom.Phone;
			}
		}

		public override XOrientation DeviceOrientation
		{
			get
			{
				var metrics = _activity.Resources.DisplayMetrics;
				// A screen with equal width and height counts as Horizontal.
				return metrics.HeightPixels > metrics.WidthPixels ? XOrientation.Vertical : XOrientation.Horizontal;
			}
		}

		/// <summary>
		/// The view becomes the Activity's content inside a host; null empties the host.
		/// </summary>
		public override XView AppView
		{
			set
			{
				// The host is made and set as the content only on the first assignment, so
				// SetContentView runs once; later values swap the view inside the same host.
				if (_appViewHost == null)
				{
					_appViewHost = new XViewHostControl (_activity);
					_activity.SetContentView (_appViewHost);
				}
				_appViewHost.XView = value;
			}
		}

		public override void NotificationMessage (string message)
		{
			Toast.MakeText (_activity, message, ToastLength.Short).Show ();
		}

		public override INativeMessageBox CreateNativeMessageBox (XMessageBox xMessageBox)
		{
			return new AndroidMessageBox (_activity, xMessageBox);
		}

		public override INativeLayoutView CreateLayoutView (XLayoutView xLayoutView)
		{
			return new AndroidLayoutView (_activity, xLayoutView);
		}

		public override INativeTextView CreateTextView (XTextView xTextView)
		{
			return new AndroidTextView (_activity, xTextView);
		}

		public override INativeTextEditView CreateTextEditView (XTextEditView xTextEditView)
		{
			return new AndroidTextEditView (_activity, xTextEditView);
		}

		public override INativeButtonView CreateButtonView (XButtonView xButtonView)
		{
			return new AndroidButtonView (_activity, xButtonView);
		}

		public override INativeCheckboxView CreateCheckboxView (XCheckboxView xCheckboxView)
		{
			return new AndroidCheckboxView (_activity, xCheckboxView);
		}

		public override INativeRadioButtonView CreateRadioButtonView (XRadioButtonView xRadioButtonView)
		{
			return new AndroidRadioButtonView (_activity, xRadioButtonView);
		}

		public override INativeCustomView CreateCustomView (XCustomView xCustomView)
		{
			return new AndroidCustomView (_activity, xCustomView);
		}
	}
}
