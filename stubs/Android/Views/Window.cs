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
		OptionsPanel = 0, NoTitle = 1, Progress = 2, LeftIcon = 3, RightIcon = 4, IndeterminateProgress = 5,
		ContextMenu = 6, CustomTitle = 7, ActionBar = 8, ActionBarOverlay = 9, ActionModeOverlay = 10
	}

	[Flags]
	public enum WindowManagerFlags
	{
		AllowLockWhileScreenOn = 1, DimBehind = 2, BlurBehind = 4, NotFocusable = 8, NotTouchable = 16,
		NotTouchModal = 32, KeepScreenOn = 128, LayoutInScreen = 256, LayoutNoLimits = 512,
		Fullscreen = 1024, ForceNotFullscreen = 2048, Secure = 8192, ShowWhenLocked = 524288
	}

	[Flags]
	public enum SoftInput
	{
		StateUnspecified = 0, StateUnchanged = 1, StateHidden = 2, StateAlwaysHidden = 3, StateVisible = 4,
		StateAlwaysVisible = 5, AdjustUnspecified = 0, AdjustResize = 16, AdjustPan = 32, AdjustNothing = 48
	}

	public class WindowManagerLayoutParams : ViewGroup.LayoutParams
	{
		public WindowManagerLayoutParams () : base (MatchParent, MatchParent)
		{
			Alpha = 1;
			DimAmount = 1;
		}

		public WindowManagerLayoutParams (int w, int h) : this ()
		{
			Width = w;
			Height = h;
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

		public Context Context { get { return _context; } }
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

		public void SetGravity (GravityFlags gravity)
		{
			_attributes.Gravity = gravity;
		}

		public void AddFlags (WindowManagerFlags flags) { _attributes.Flags |= flags; }
		public void ClearFlags (WindowManagerFlags flags) { _attributes.Flags &= ~flags; }
		public void SetFlags (WindowManagerFlags flags, WindowManagerFlags mask) { _attributes.Flags = (_attributes.Flags & ~mask) | (flags & mask); }
		public void SetSoftInputMode (SoftInput mode) { _attributes.SoftInputMode = mode; }

		public void SetBackgroundDrawable (Drawable drawable)
		{
			_decor.Background = drawable;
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

		public View FindViewById (int id)
		{
			return _decor.FindViewById (id);
		}

		public void SetContentView (View view)
		{
			ContentInstalled = true;
			_decor.RemoveAllViews ();
			_decor.AddView (view, new ViewGroup.LayoutParams (ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
		}
	}

	public enum SurfaceOrientation
	{
		Rotation0 = 0, Rotation90 = 1, Rotation180 = 2, Rotation270 = 3
	}

	public class Display : Java.Lang.Object
	{
		internal Display ()
		{
		}

		public void GetMetrics (DisplayMetrics outMetrics)
		{
			outMetrics.SetTo (Android.Host.HostState.Resources.DisplayMetrics);
		}

		public void GetSize (Android.Graphics.Point outSize)
		{
			var m = Android.Host.HostState.Resources.DisplayMetrics;
			outSize.Set (m.WidthPixels, m.HeightPixels);
		}

		public int Width { get { return Android.Host.HostState.Resources.DisplayMetrics.WidthPixels; } }
		public int Height { get { return Android.Host.HostState.Resources.DisplayMetrics.HeightPixels; } }

		public SurfaceOrientation Rotation {
			get {
				var m = Android.Host.HostState.Resources.DisplayMetrics;
				return m.WidthPixels > m.HeightPixels ? SurfaceOrientation.Rotation90 : SurfaceOrientation.Rotation0;
			}
		}
	}

	public interface IWindowManager
	{
		Display DefaultDisplay { get; }
	}

	internal sealed class WindowManager : Java.Lang.Object, IWindowManager
	{
		readonly Display _display = new Display ();

		public Display DefaultDisplay { get { return _display; } }
	}
}
