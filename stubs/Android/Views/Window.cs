// Stand-in for the Android platform (Xamarin.Android API): Window with its decor view and
// attributes, IWindowManager and Display.
using System;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using Android.Widget;

namespace Android.Views
{
	public enum WindowFeatures
	{
		NoTitle = 1
	}

	/// <summary>
	/// Declares no members in this stub, unlike Android's enum, which defines many window flags.
	/// </summary>
	[Flags]
	public enum WindowManagerFlags
	{
	}

	[Flags]
	public enum SoftInput
	{
	}

	public class WindowManagerLayoutParams : ViewGroup.LayoutParams
	{
		public WindowManagerLayoutParams () : base (MatchParent, MatchParent)
		{
			Alpha = 1;
			DimAmount = 1;
		}

		public WindowManagerFlags Flags { get; set; }
		public GravityFlags Gravity { get; set; }
		public int X { get; set; }
		public int Y { get; set; }
		public float Alpha { get; set; }
		public float DimAmount { get; set; }
		public SoftInput SoftInputMode { get; set; }

		/// <summary>Copies every value; returns non-zero when anything changed.</summary>
		public int CopyFrom (WindowManagerLayoutParams o)
		{
			int changes = 0;
			if (Width != o.Width || Height != o.Height) changes |= 1;
			if (X != o.X || Y != o.Y || Gravity != o.Gravity) changes |= 1;
			if (Flags != o.Flags) changes |= 4;
			// Alpha, dim amount and soft input mode all set bit 128 in this stub, while Android
			// reports each of them with its own change bit.
			if (Alpha != o.Alpha || DimAmount != o.DimAmount || SoftInputMode != o.SoftInputMode) changes |= 128;
			Width = o.Width;
			Height = o.Height;
			X = o.X;
			Y = o.Y;
			Gravity = o.Gravity;
			Flags = o.Flags;
			Alpha = o.Alpha;
			DimAmount = o.DimAmount;
			SoftInputMode = o.SoftInputMode;
			return changes;
		}
	}

	public class Window : Java.Lang.Object
	{
		readonly Context _context;
		readonly FrameLayout _decor;
		readonly WindowManagerLayoutParams _attributes = new WindowManagerLayoutParams ();
		readonly Binder _token = new Binder ();
		int _features;
		internal bool ContentInstalled;
		internal bool IsShowing;
		internal int ScreenLeft;
		internal int ScreenTop;
		internal object Owner;	// the Activity or Dialog
		internal bool IsFloating;

		internal Window (Context context)
		{
			_context = context;
			_decor = new FrameLayout (context);
			_decor.AttachedWindow = this;
		}

		public View DecorView { get { return _decor; } }
		internal FrameLayout Decor { get { return _decor; } }
		internal IBinder Token { get { return _token; } }
		public View CurrentFocus { get { return _decor.FindFocus (); } }

		/// <summary>The live attributes; setting copies the given values in, as on Android.</summary>
		public WindowManagerLayoutParams Attributes {
			get { return _attributes; }
			set {
				_attributes.CopyFrom (value);
				_decor.RequestLayout ();
			}
		}

		public void SetLayout (int width, int height)
		{
			_attributes.Width = width;
			_attributes.Height = height;
			_decor.RequestLayout ();
		}

		public bool RequestFeature (WindowFeatures featureId)
		{
			if (ContentInstalled)
				throw new AndroidRuntimeException ("requestFeature() must be called before adding content");
			_features |= 1 << (int)featureId;
			return true;
		}

		public bool HasFeature (WindowFeatures feature)
		{
			return (_features & (1 << (int)feature)) != 0;
		}

		public void SetContentView (View view)
		{
			ContentInstalled = true;
			_decor.RemoveAllViews ();
			_decor.AddView (view, new ViewGroup.LayoutParams (ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
		}
	}

	/// <summary>
	/// Empty in this stub; Android's window manager interface has members such as AddView and
	/// DefaultDisplay.
	/// </summary>
	public interface IWindowManager
	{
	}

	internal sealed class WindowManager : Java.Lang.Object, IWindowManager
	{
	}
}
