// Stand-in for the Android platform (Xamarin.Android API): Activity, a Context with a window
// whose content view the host lays out, draws and touches.
using System;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Views;

namespace Android.App
{
	public class Activity : Context
	{
		readonly Window _window;

		public Activity ()
		{
			_window = new Window (this);
			_window.Owner = this;
		}

		public Window Window { get { return _window; } }
		public bool IsFinishing { get; private set; }
		public bool IsDestroyed { get; internal set; }
		public View CurrentFocus { get { return _window.CurrentFocus; } }

		public virtual void SetContentView (View view)
		{
			_window.SetContentView (view);
		}

		public void Finish ()
		{
			IsFinishing = true;
		}

		protected virtual void OnCreate (Bundle savedInstanceState) { }
		protected virtual void OnStart () { }
		protected virtual void OnResume () { }
		protected virtual void OnPause () { }
		protected virtual void OnStop () { }
		protected virtual void OnDestroy () { }
		public virtual void OnConfigurationChanged (Configuration newConfig) { }

		/// <summary>
		/// These run the hooks without checking that overrides call the base method. Android throws
		/// SuperNotCalledException when an override of onCreate, onResume, onPause or onDestroy
		/// skips super.
		/// </summary>
		internal void PerformCreate (Bundle savedInstanceState) { OnCreate (savedInstanceState); }
		internal void PerformStart () { OnStart (); }
		internal void PerformResume () { OnResume (); }
		internal void PerformPause () { OnPause (); }
		internal void PerformStop () { OnStop (); }
		internal void PerformDestroy () { OnDestroy (); }

		public virtual void OnBackPressed ()
		{
			Finish ();
		}

		public virtual bool OnKeyDown (Keycode keyCode, KeyEvent e)
		{
			return keyCode == Keycode.Back;
		}

		public virtual bool OnKeyUp (Keycode keyCode, KeyEvent e)
		{
			if (keyCode == Keycode.Back) {
				OnBackPressed ();
				return true;
			}
			return false;
		}

		/// <summary>The focused view first, then the activity's own key handling.</summary>
		public virtual bool DispatchKeyEvent (KeyEvent e)
		{
			if (_window.Decor.DispatchKeyEvent (e))
				return true;
			if (e.Action == KeyEventActions.Down)
				return OnKeyDown (e.KeyCode, e);
			return e.Action == KeyEventActions.Up && OnKeyUp (e.KeyCode, e);
		}

		public virtual bool DispatchTouchEvent (MotionEvent ev)
		{
			if (_window.Decor.DispatchTouchEvent (ev))
				return true;
			return OnTouchEvent (ev);
		}

		public virtual bool OnTouchEvent (MotionEvent e)
		{
			return false;
		}
	}
}
