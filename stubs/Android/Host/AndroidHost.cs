// Stand-in for the Android platform (Xamarin.Android API): the host driver, a small device in
// the spirit of Robolectric. It owns the main looper (its SynchronizationContext is current on
// the thread that made the host), starts an activity at a screen size and density, lays out and
// draws its windows, delivers touches and keys, and reads back dialogs, toasts and intents.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.Host
{
	public sealed class AndroidHost : IDisposable
	{
		static AndroidHost _current;

		readonly Looper _looper;
		readonly SynchronizationContext _previousContext;
		Activity _activity;
		bool _resumed;
		Window _gestureWindow;
		long _downTime;

		/// <summary>A device of the given pixel size, density (1 = 160 dpi) and dpi, on the calling thread.</summary>
		public AndroidHost (int widthPx = 1080, int heightPx = 1920, float density = 3f, int dpi = 480)
		{
			_looper = Looper.PrepareMainLooper ();
			_previousContext = SynchronizationContext.Current;
			SynchronizationContext.SetSynchronizationContext (new LooperSynchronizationContext (_looper));
			HostState.ResetRun ();
			HostState.Configure (widthPx, heightPx, density, dpi);
			_current = this;
		}

		public static AndroidHost Current { get { return _current; } }

		// Device

		public int ScreenWidth { get { return HostState.Metrics.WidthPixels; } }
		public int ScreenHeight { get { return HostState.Metrics.HeightPixels; } }
		public float Density { get { return HostState.Metrics.Density; } }

		/// <summary>Changes the screen (e.g. a rotation): the activity gets OnConfigurationChanged and the windows are laid out again.</summary>
		public void SetScreenSize (int widthPx, int heightPx)
		{
			HostState.Configure (widthPx, heightPx, Density, (int)HostState.Metrics.DensityDpi);
			if (_activity != null)
				_activity.OnConfigurationChanged (HostState.Configuration);
			Layout ();
		}

		public string AndroidId {
			get { return HostState.AndroidId; }
			set { HostState.AndroidId = value; }
		}

		/// <summary>Connected over the given type, or no network (the default) when not connected.</summary>
		public void SetNetwork (bool connected, ConnectivityType type = ConnectivityType.Wifi)
		{
			HostState.NetworkType = connected ? type : (ConnectivityType?)null;
		}

		/// <summary>The app's private files folder root (FilesDir and CacheDir are below it).</summary>
		public string FilesRoot { get { return HostState.Root; } }

		/// <summary>SharedPreferences live for the process; this forgets them.</summary>
		public static void ClearSharedPreferences ()
		{
			HostState.ClearSharedPreferences ();
		}

		// Activity lifecycle

		public Activity Activity { get { return _activity; } }

		public T Start<T> (Bundle savedInstanceState = null) where T : Activity, new()
		{
			return (T)Start (new T (), savedInstanceState);
		}

		/// <summary>Runs OnCreate, OnStart and OnResume, shows the window, lays it out and runs the looper.</summary>
		public Activity Start (Activity activity, Bundle savedInstanceState = null)
		{
			_activity = activity;
			activity.PerformCreate (savedInstanceState);
			activity.PerformStart ();
			activity.PerformResume ();
			_resumed = true;
			activity.Window.ContentInstalled = true;
			HostState.Windows.Remove (activity.Window);
			HostState.Windows.Insert (0, activity.Window);
			activity.Window.IsShowing = true;
			RunLooper ();
			return activity;
		}

		public void Pause ()
		{
			if (_activity == null || !_resumed)
				return;
			_activity.PerformPause ();
			_resumed = false;
			RunLooper ();
		}

		/// <summary>Pause (if resumed), OnStop and OnDestroy; the activity's windows go.</summary>
		public void Destroy ()
		{
			if (_activity == null)
				return;
			Pause ();
			_activity.PerformStop ();
			_activity.PerformDestroy ();
			_activity.IsDestroyed = true;
			foreach (var window in HostState.Windows.ToArray ())
				HostState.HideWindow (window);
			RunLooper ();
			_activity = null;
		}

		// Looper, layout and drawing

		/// <summary>Runs all queued work (and what it posts), then lays out windows that asked; returns the count run.</summary>
		public int RunLooper ()
		{
			int count = 0;
			for (int pass = 0; pass < 100; pass++) {
				int ran = _looper.RunDue ();
				count += ran;
				bool laidOut = LayoutRequested ();
				if (ran == 0 && !laidOut)
					break;
			}
			return count;
		}

		bool LayoutRequested ()
		{
			bool any = false;
			foreach (var window in HostState.Windows.ToArray ())
				if (window.Decor.IsLayoutRequested) {
					LayoutWindow (window);
					any = true;
				}
			return any;
		}

		/// <summary>Measures and lays out every shown window: the activity's at the screen size, dialogs as their attributes say, centred.</summary>
		public void Layout ()
		{
			foreach (var window in HostState.Windows.ToArray ())
				LayoutWindow (window);
		}

		void LayoutWindow (Window window)
		{
			var decor = window.Decor;
			int sw = ScreenWidth, sh = ScreenHeight;
			if (!window.IsFloating) {
				decor.Measure (View.MeasureSpec.MakeMeasureSpec (sw, MeasureSpecMode.Exactly), View.MeasureSpec.MakeMeasureSpec (sh, MeasureSpecMode.Exactly));
				decor.Layout (0, 0, sw, sh);
				window.ScreenLeft = window.ScreenTop = 0;
				return;
			}
			var a = window.Attributes;
			int widthSpec = Spec (a.Width, sw), heightSpec = Spec (a.Height, sh);
			decor.Measure (widthSpec, heightSpec);
			// Floating windows are at least 95% (portrait) or 65% (landscape) of the screen width, as Android's dialog themes make them.
			int minWidth = (int)(sw * (sh >= sw ? 0.95f : 0.65f));
			if (a.Width == ViewGroup.LayoutParams.WrapContent && decor.MeasuredWidth < minWidth)
				decor.Measure (View.MeasureSpec.MakeMeasureSpec (minWidth, MeasureSpecMode.Exactly), heightSpec);
			int w = decor.MeasuredWidth, h = decor.MeasuredHeight;
			window.ScreenLeft = (sw - w) / 2 + a.X;
			window.ScreenTop = (sh - h) / 2 + a.Y;
			decor.Layout (0, 0, w, h);
		}

		static int Spec (int size, int screen)
		{
			if (size >= 0)
				return View.MeasureSpec.MakeMeasureSpec (Math.Min (size, screen), MeasureSpecMode.Exactly);
			return View.MeasureSpec.MakeMeasureSpec (screen, size == ViewGroup.LayoutParams.MatchParent ? MeasureSpecMode.Exactly : MeasureSpecMode.AtMost);
		}

		/// <summary>Draws the activity's window to a recording canvas of the screen size.</summary>
		public Canvas Draw ()
		{
			var canvas = new Canvas (ScreenWidth, ScreenHeight);
			if (_activity != null)
				_activity.Window.DecorView.Draw (canvas);
			return canvas;
		}

		// Touch

		Window TopWindow { get { return HostState.Windows.Count > 0 ? HostState.Windows [HostState.Windows.Count - 1] : null; } }

		/// <summary>One touch event at a screen point, to the top window (the one that got the Down keeps the gesture).</summary>
		public bool Touch (MotionEventActions action, int x, int y)
		{
			HostState.InTouchMode = true;
			if (action == MotionEventActions.Down) {
				_gestureWindow = TopWindow;
				_downTime = SystemClock.UptimeMillis ();
			}
			var window = _gestureWindow;
			if (window == null)
				return false;
			if (action == MotionEventActions.Up || action == MotionEventActions.Cancel)
				_gestureWindow = null;
			var ev = MotionEvent.Obtain (_downTime, SystemClock.UptimeMillis (), action, x, y, MetaKeyStates.None);
			ev.OffsetLocation (-window.ScreenLeft, -window.ScreenTop);
			var activity = window.Owner as Activity;
			if (activity != null)
				return activity.DispatchTouchEvent (ev);
			var dialog = window.Owner as Dialog;
			return dialog != null && dialog.DispatchTouchEvent (ev);
		}

		/// <summary>Down then Up at a screen point, running the looper after each; true when something took the Down.</summary>
		public bool Tap (int x, int y)
		{
			bool handled = Touch (MotionEventActions.Down, x, y);
			RunLooper ();
			Touch (MotionEventActions.Up, x, y);
			RunLooper ();
			return handled;
		}

		/// <summary>A tap at the centre of a shown view.</summary>
		public bool TapView (View view)
		{
			var location = new int [2];
			view.GetLocationOnScreen (location);
			return Tap (location [0] + view.Width / 2, location [1] + view.Height / 2);
		}

		/// <summary>Down at the start, the given number of Moves to the end, then Up there.</summary>
		public void Drag (int x0, int y0, int x1, int y1, int steps = 10)
		{
			Touch (MotionEventActions.Down, x0, y0);
			RunLooper ();
			for (int i = 1; i <= steps; i++) {
				Touch (MotionEventActions.Move, x0 + (x1 - x0) * i / steps, y0 + (y1 - y0) * i / steps);
				RunLooper ();
			}
			Touch (MotionEventActions.Up, x1, y1);
			RunLooper ();
		}

		// Keys

		bool DispatchKey (KeyEvent e)
		{
			var window = TopWindow;
			if (window == null)
				return false;
			var activity = window.Owner as Activity;
			if (activity != null)
				return activity.DispatchKeyEvent (e);
			var dialog = window.Owner as Dialog;
			return dialog != null && dialog.DispatchKeyEvent (e);
		}

		/// <summary>Down then Up of a hardware key to the focused view (a typing or navigation key leaves touch mode, as on Android); true when the Down was handled.</summary>
		public bool PressKey (Keycode keyCode, MetaKeyStates metaState = MetaKeyStates.None)
		{
			long now = SystemClock.UptimeMillis ();
			var down = new KeyEvent (now, now, KeyEventActions.Down, keyCode, 0, metaState);
			if (down.GetUnicodeChar (metaState) > 0 || IsNavigationKey (keyCode))
				HostState.InTouchMode = false;
			bool handled = DispatchKey (down);
			RunLooper ();
			DispatchKey (new KeyEvent (now, now, KeyEventActions.Up, keyCode, 0, metaState));
			RunLooper ();
			return handled;
		}

		static bool IsNavigationKey (Keycode k)
		{
			return k == Keycode.DpadUp || k == Keycode.DpadDown || k == Keycode.DpadLeft || k == Keycode.DpadRight
				|| k == Keycode.DpadCenter || k == Keycode.Tab || k == Keycode.MoveHome || k == Keycode.MoveEnd
				|| k == Keycode.PageUp || k == Keycode.PageDown;
		}

		/// <summary>Types text as hardware key presses; a character with no key comes as an ACTION_MULTIPLE event.</summary>
		public void TypeKeys (string text)
		{
			foreach (char c in text) {
				Keycode code;
				MetaKeyStates meta;
				if (FindKey (c, out code, out meta))
					PressKey (code, meta);
				else {
					HostState.InTouchMode = false;
					DispatchKey (new KeyEvent (SystemClock.UptimeMillis (), c.ToString (), 0, 0));
					RunLooper ();
				}
			}
		}

		static bool FindKey (char c, out Keycode code, out MetaKeyStates meta)
		{
			foreach (var m in new [] { MetaKeyStates.None, MetaKeyStates.ShiftOn }) {
				foreach (Keycode k in Enum.GetValues (typeof (Keycode))) {
					if (k >= Keycode.Numpad0 && k <= Keycode.NumpadEquals)
						continue;
					if (new KeyEvent (KeyEventActions.Down, k).GetUnicodeChar (m) == c) {
						code = k;
						meta = m;
						return true;
					}
				}
			}
			code = Keycode.Unknown;
			meta = MetaKeyStates.None;
			return false;
		}

		/// <summary>What a soft keyboard does for autocomplete or paste: puts text at the focused editor's selection, with no key event.</summary>
		public bool CommitText (string text)
		{
			var window = TopWindow;
			var editor = window != null ? window.Decor.FindFocus () as TextView : null;
			if (editor == null || editor.EditableText == null)
				return false;
			int a = editor.SelectionStart, b = editor.SelectionEnd;
			if (a < 0 || b < 0)
				a = b = editor.Length ();
			editor.EditableText.Replace (Math.Min (a, b), Math.Max (a, b), new Java.Lang.String (text));
			RunLooper ();
			return true;
		}

		/// <summary>The focused view of the top window.</summary>
		public View FocusedView {
			get {
				var window = TopWindow;
				return window != null ? window.Decor.FindFocus () : null;
			}
		}

		// Dialogs

		/// <summary>The top shown dialog, or null.</summary>
		public Dialog ShownDialog {
			get {
				for (int i = HostState.Windows.Count - 1; i >= 0; i--) {
					var dialog = HostState.Windows [i].Owner as Dialog;
					if (dialog != null)
						return dialog;
				}
				return null;
			}
		}

		public string DialogTitle {
			get {
				var dialog = ShownDialog;
				return dialog != null && dialog.TitleView != null ? dialog.TitleView.Text : null;
			}
		}

		public string DialogMessage {
			get {
				var dialog = ShownDialog as AlertDialog;
				return dialog != null && dialog.MessageView != null ? dialog.MessageView.Text : null;
			}
		}

		/// <summary>Button texts, left to right (neutral, negative, positive).</summary>
		public IList<string> DialogButtons {
			get {
				var dialog = ShownDialog as AlertDialog;
				if (dialog == null)
					return new string [0];
				return dialog.Buttons.OrderBy (b => b.Key == (int)DialogButtonType.Neutral ? 0 : b.Key == (int)DialogButtonType.Negative ? 1 : 2)
					.Select (b => b.Value.Text).ToList ();
			}
		}

		/// <summary>The view given by SetView or SetContentView.</summary>
		public View DialogView {
			get {
				var dialog = ShownDialog;
				return dialog != null ? dialog.ContentView : null;
			}
		}

		public void LayoutDialog ()
		{
			var dialog = ShownDialog;
			if (dialog != null)
				LayoutWindow (dialog.Window);
		}

		/// <summary>Taps the shown dialog's button with the given text (case-insensitive, as Android may show it in capitals).</summary>
		public void ClickDialogButton (string text)
		{
			var dialog = ShownDialog as AlertDialog;
			var button = dialog != null ? dialog.Buttons.Select (b => b.Value).FirstOrDefault (b => string.Equals (b.Text, text, StringComparison.OrdinalIgnoreCase)) : null;
			if (button == null)
				throw new InvalidOperationException ("No shown dialog has a button \"" + text + "\"");
			ClickButton (button);
		}

		public void ClickDialogButton (DialogButtonType which)
		{
			var dialog = ShownDialog as AlertDialog;
			var button = dialog != null ? dialog.GetButton ((int)which) : null;
			if (button == null)
				throw new InvalidOperationException ("No shown dialog has a " + which + " button");
			ClickButton (button);
		}

		void ClickButton (Button button)
		{
			RunLooper ();
			if (button.Width > 0)
				TapView (button);
			else {
				button.PerformClick ();
				RunLooper ();
			}
		}

		// Records

		public string LastToast { get { return HostState.Toasts.Count > 0 ? HostState.Toasts [HostState.Toasts.Count - 1] : null; } }
		public IList<Intent> StartedIntents { get { return HostState.StartedIntents; } }
		public IList<string> LogLines { get { return HostState.LogLines; } }

		/// <summary>Releases the main looper and puts back the thread's previous SynchronizationContext.</summary>
		public void Dispose ()
		{
			if (_current == this)
				_current = null;
			Looper.Release (_looper);
			SynchronizationContext.SetSynchronizationContext (_previousContext);
		}
	}
}
