using System;

using Android.App;
using Android.Host;
using Android.OS;
using Android.Views;
using Android.Widget;

using XLib;
using XLib.Extras.Ads;
using XLib.Native.Views;
using XLib.Views;
using XLibAndroid.Extras.InAppBilling;
using XLibAndroid.Native;
using XLibAndroid.Extras.Ads;
using XLibAndroidFirebase;

namespace XLibExample
{
	/// <summary>
	/// What an app does in its Activity to start XLib on Android.
	/// </summary>
	public class MainActivity : Activity
	{
		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);

			XPlatform.Init (new AndroidPlatform (this), new AndroidNativeViews (this));
			// The names come first: views built next read the app's settings under them.
			XPlatform.Application = new XApplication { AppShortName = "XLibExample", CompanyName = "Example" };
			AndroidAdsView.RegisterViewType ();
			AndroidFirebaseAnalytics.OnCreate (this);
			AndroidInAppBilling.OnCreate (this);

			var text = new XTextView ("Hello from XLib");
			var edit = new XTextEditView ("Edit", "Type here");
			var button = new XButtonView ("Show a message");
			button.Click += (s, e) => new XMessageBox ().Show ("Button tapped", "XLib", XMessageBoxButtons.Ok);

			var mainView = new XLinearLayoutView ("MainView") { Orientation = XOrientation.Vertical };
			mainView.Add (text);
			mainView.Add (edit);
			mainView.Add (button);

			var appView = new XAdsAppView { MainView = mainView };
			XPlatform.Application.AppView = appView;

			// ShowAds starts true, so the app starts the ads itself (AdMob's sample banner unit).
			appView.AdsView.AdUnitId = "ca-app-pub-3940256099942544/6300978111";
			appView.AdsView.InitAds ();
		}

		protected override void OnResume ()
		{
			base.OnResume ();
			XPlatform.NotifyDeviceResume ();
		}

		protected override void OnPause ()
		{
			base.OnPause ();
			XPlatform.NotifyDevicePause ();
		}

		protected override void OnDestroy ()
		{
			base.OnDestroy ();
			XPlatform.NotifyDeviceDestroy ();
		}
	}

	/// <summary>
	/// The host's part, on the Android stand-in: starts the activity on a phone screen, lays it
	/// out, draws it and prints each view with its place on screen and its text.
	/// </summary>
	public static class Program
	{
		public static void Main ()
		{
			using (var host = new AndroidHost (1080, 1920, 3f, 480)) {
				var activity = host.Start<MainActivity> ();
				host.Layout ();
				host.Draw ();
				Print (activity.Window.DecorView, 0);
				host.Destroy ();
			}
		}

		static void Print (View view, int depth)
		{
			if (view.Visibility != ViewStates.Visible)
				return;
			var location = new int [2];
			view.GetLocationOnScreen (location);
			var text = (view as TextView)?.Text;
			Console.WriteLine ("{0}{1} [{2},{3} {4}x{5}]{6}", new string (' ', depth * 2), view.GetType ().Name,
				location [0], location [1], view.Width, view.Height, text != null ? " \"" + text + "\"" : "");
			var group = view as ViewGroup;
			for (int i = 0; group != null && i < group.ChildCount; i++)
				Print (group.GetChildAt (i), depth + 1);
		}
	}
}
