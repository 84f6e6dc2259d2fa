using System;
using System.Drawing;
using System.Linq;

using Android.App;
using Android.Graphics;
using Android.Host;
using Android.OS;

using XLib;
using XLib.Views;
using XLibAndroid.Native;

using View = Android.Views.View;

namespace AndroidBackendTests
{
	/// <summary>
	/// The app as it runs on Android: its Activity starts XLib on the main thread and shows the
	/// view under test as the app's view.
	/// </summary>
	public class XLibTestActivity : Activity
	{
		internal static Func<XView> MakeAppView;

		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			XPlatform.Init (new AndroidPlatform (this), new AndroidNativeViews (this));
			XPlatform.Application = new XApplication { AppShortName = "TestApp", CompanyName = "TestCo" };
			XPlatform.Application.AppView = MakeAppView ();
		}
	}

	/// <summary>
	/// One run of the app on the host driver, at a screen size (density 1.5 by default).
	/// </summary>
	public sealed class AndroidApp : IDisposable
	{
		public readonly AndroidHost Host;
		public readonly Activity Activity;

		public AndroidApp (Func<XView> makeAppView, int width = 480, int height = 800, float density = 1.5f, bool network = false)
		{
			Host = new AndroidHost (width, height, density, (int)(160 * density));
			Host.SetNetwork (network);
			XLibTestActivity.MakeAppView = makeAppView;
			Activity = Host.Start<XLibTestActivity> ();
		}

		public XView AppView { get { return XPlatform.Application.AppView; } }

		public static View Native (XView view)
		{
			return (View)view.NativeView;
		}

		/// <summary>Where a view is on the screen.</summary>
		public static Rectangle ScreenRect (XView view)
		{
			var v = Native (view);
			var at = new int [2];
			v.GetLocationOnScreen (at);
			return new Rectangle (at [0], at [1], v.Width, v.Height);
		}

		public void Tap (XView view)
		{
			Host.TapView (Native (view));
		}

		/// <summary>The view of that name in the tree under a view.</summary>
		public static XView Find (XView root, string name)
		{
			return Find (root, v => v.Name == name);
		}

		/// <summary>The first view in the tree under a view that matches.</summary>
		public static XView Find (XView root, Func<XView, bool> match)
		{
			if (match (root))
				return root;
			for (int i = 0; i < root.ChildViewCount; i++) {
				var found = Find (root.ChildViewAt (i), match);
				if (found != null)
					return found;
			}
			return null;
		}

		/// <summary>The Android control that an XLib native view wraps.</summary>
		public static T Control<T> (XView view) where T : View
		{
			var group = (Android.Views.ViewGroup)Native (view);
			for (int i = 0; i < group.ChildCount; i++)
				if (group.GetChildAt (i) is T)
					return (T)group.GetChildAt (i);
			return null;
		}

		public string[] Errors { get { return Host.LogLines.Where (l => l.StartsWith ("E/")).ToArray (); } }

		/// <summary>The text drawn on the screen, in order.</summary>
		public string[] DrawnTexts ()
		{
			return Host.Draw ().Operations.Where (o => o.Text != null).Select (o => o.Text).ToArray ();
		}

		public void Dispose ()
		{
			Host.Destroy ();
			Host.Dispose ();
		}
	}
}
