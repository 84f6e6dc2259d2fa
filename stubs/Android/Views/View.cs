// Stand-in for the Android platform (Xamarin.Android API): View, with Android's measure/layout/draw
// passes, touch and key dispatch, focus and click handling.
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;

namespace Android.Views
{
	public enum ViewStates
	{
		Visible = 0, Invisible = 4, Gone = 8
	}

	public enum MeasureSpecMode
	{
		Unspecified = 0, Exactly = 1073741824, AtMost = -2147483648
	}

	public enum FocusSearchDirection
	{
		Down = 130
	}

	[Flags]
	public enum GravityFlags
	{
		CenterHorizontal = 1, Left = 3, Right = 5, HorizontalGravityMask = 7, CenterVertical = 16,
		Top = 48, Bottom = 80, VerticalGravityMask = 112, Center = 17, Start = 8388611,
		RelativeHorizontalGravityMask = 8388615
	}

	public interface IViewParent
	{
		bool IsLayoutRequested { get; }
		void RequestLayout ();
	}

	public class View : Java.Lang.Object
	{
		public const int NoId = -1;

		public static class MeasureSpec
		{
			const int ModeMask = 3 << 30;

			public static int MakeMeasureSpec (int size, MeasureSpecMode mode)
			{
				return (size & ~ModeMask) | ((int)mode & ModeMask);
			}

			public static MeasureSpecMode GetMode (int measureSpec)
			{
				return (MeasureSpecMode)(measureSpec & ModeMask);
			}

			public static int GetSize (int measureSpec)
			{
				return measureSpec & ~ModeMask;
			}
		}

		public class TouchEventArgs : EventArgs
		{
			public TouchEventArgs (bool handled, MotionEvent e)
			{
				Handled = handled;
				Event = e;
			}

			public bool Handled { get; set; }
			public MotionEvent Event { get; private set; }
		}

		public class FocusChangeEventArgs : EventArgs
		{
			public FocusChangeEventArgs (bool hasFocus)
			{
				HasFocus = hasFocus;
			}

			public bool HasFocus { get; private set; }
		}

		public class KeyEventArgs : EventArgs
		{
			public KeyEventArgs (bool handled, Keycode keyCode, KeyEvent e)
			{
				Handled = handled;
				KeyCode = keyCode;
				Event = e;
			}

			public bool Handled { get; set; }
			public Keycode KeyCode { get; private set; }
			public KeyEvent Event { get; private set; }
		}

		readonly Context _context;
		ViewStates _visibility;
		bool _enabled = true;
		bool _focusable;
		bool _focusableInTouchMode;
		bool _focused;
		bool _pressed;
		bool _willNotDraw;
		bool _measuredDimensionSet;
		bool _layoutRequested = true;
		Drawable _background;
		EventHandler _click;
		internal Window AttachedWindow;	// set on a window's decor view
		internal bool Dirty = true;

		public View (Context context)
		{
			_context = context;
			Id = NoId;
		}

		public Context Context { get { return _context; } }
		public Resources Resources { get { return _context.Resources; } }

		public int Id { get; set; }
		public IViewParent Parent { get; internal set; }
		public ViewGroup.LayoutParams LayoutParameters { get; set; }

		// Frame and measured size

		public int Left { get; private set; }
		public int Top { get; private set; }
		public int Right { get; private set; }
		public int Bottom { get; private set; }
		public int Width { get { return Right - Left; } }
		public int Height { get { return Bottom - Top; } }
		public int MeasuredWidth { get; private set; }
		public int MeasuredHeight { get; private set; }

		public int PaddingLeft { get; private set; }
		public int PaddingTop { get; private set; }
		public int PaddingRight { get; private set; }
		public int PaddingBottom { get; private set; }

		public virtual void SetPadding (int left, int top, int right, int bottom)
		{
			if (left == PaddingLeft && top == PaddingTop && right == PaddingRight && bottom == PaddingBottom)
				return;
			PaddingLeft = left;
			PaddingTop = top;
			PaddingRight = right;
			PaddingBottom = bottom;
			RequestLayout ();
			Invalidate ();
		}

		public int MinimumWidth { get; private set; }
		public int MinimumHeight { get; private set; }
		public void SetMinimumWidth (int minWidth) { MinimumWidth = minWidth; RequestLayout (); }
		public void SetMinimumHeight (int minHeight) { MinimumHeight = minHeight; RequestLayout (); }

		protected virtual int SuggestedMinimumWidth {
			get { return _background == null ? MinimumWidth : Math.Max (MinimumWidth, _background.MinimumWidth); }
		}

		protected virtual int SuggestedMinimumHeight {
			get { return _background == null ? MinimumHeight : Math.Max (MinimumHeight, _background.MinimumHeight); }
		}

		// Scrolling

		public int ScrollX { get; set; }
		public int ScrollY { get; set; }

		public virtual void ScrollTo (int x, int y)
		{
			if (x == ScrollX && y == ScrollY)
				return;
			int oldX = ScrollX, oldY = ScrollY;
			ScrollX = x;
			ScrollY = y;
			OnScrollChanged (x, y, oldX, oldY);
			Invalidate ();
		}

		protected virtual void OnScrollChanged (int l, int t, int oldl, int oldt)
		{
		}

		// State

		public virtual ViewStates Visibility {
			get { return _visibility; }
			set {
				if (_visibility == value)
					return;
				bool goneChanged = _visibility == ViewStates.Gone || value == ViewStates.Gone;
				_visibility = value;
				if (value != ViewStates.Visible) {
					var focused = FindFocus ();
					if (focused != null)
						focused.SetFocused (false);
				}
				if (goneChanged)
					RequestLayout ();
				InvalidateParent ();
			}
		}

		public virtual bool Enabled {
			get { return _enabled; }
			set {
				if (_enabled == value)
					return;
				_enabled = value;
				if (!value)
					_pressed = false;
				Invalidate ();
			}
		}

		public bool Focusable {
			get { return _focusable; }
			set {
				_focusable = value;
				if (!value) {
					_focusableInTouchMode = false;
					if (_focused)
						SetFocused (false);
				}
			}
		}

		/// <summary>As on Android, true also makes the view focusable.</summary>
		public bool FocusableInTouchMode {
			get { return _focusableInTouchMode; }
			set {
				_focusableInTouchMode = value;
				if (value)
					_focusable = true;
			}
		}

		public bool Clickable { get; set; }
		public bool LongClickable { get; set; }

		public bool Pressed {
			get { return _pressed; }
			set {
				if (_pressed == value)
					return;
				_pressed = value;
				Invalidate ();
			}
		}

		public bool IsShown {
			get {
				View v = this;
				while (true) {
					if (v._visibility != ViewStates.Visible)
						return false;
					var parent = v.Parent as View;
					if (parent == null)
						return v.AttachedWindow != null;
					v = parent;
				}
			}
		}

		public bool IsInTouchMode { get { return Android.Host.HostState.InTouchMode; } }

		public virtual bool OnCheckIsTextEditor ()
		{
			return false;
		}

		// Background

		public Drawable Background {
			get { return _background; }
			set {
				_background = value;
				RequestLayout ();
				Invalidate ();
			}
		}

		public void SetBackgroundDrawable (Drawable background)
		{
			Background = background;
		}

		public virtual void SetBackgroundColor (Color color)
		{
			var colorDrawable = _background as ColorDrawable;
			if (colorDrawable != null) {
				colorDrawable.Color = color;
				Invalidate ();
			} else
				Background = new ColorDrawable (color);
		}

		// Window

		public View RootView {
			get {
				View v = this;
				while (v.Parent is View)
					v = (View)v.Parent;
				return v;
			}
		}

		public IBinder WindowToken {
			get {
				var window = RootView.AttachedWindow;
				return window != null && window.IsShowing ? window.Token : null;
			}
		}

		/// <summary>
		/// Android's Handler is null for a view not attached to a window, and Post then queues the
		/// action until the view is attached. Here any view gets a new handler on the main looper
		/// whenever one exists. Post returns false when there is no main looper, and OnTouchEvent
		/// then clicks at once.
		/// </summary>
		public Handler Handler { get { return Looper.MainLooper != null ? new Handler (Looper.MainLooper) : null; } }

		public bool Post (Action action)
		{
			var handler = Handler;
			return handler != null && handler.Post (action);
		}

		public void GetLocationInWindow (int [] location)
		{
			int x = 0, y = 0;
			View v = this;
			while (true) {
				x += v.Left;
				y += v.Top;
				var parent = v.Parent as View;
				if (parent == null)
					break;
				x -= parent.ScrollX;
				y -= parent.ScrollY;
				v = parent;
			}
			location [0] = x;
			location [1] = y;
		}

		public void GetLocationOnScreen (int [] location)
		{
			GetLocationInWindow (location);
			var window = RootView.AttachedWindow;
			if (window != null) {
				location [0] += window.ScreenLeft;
				location [1] += window.ScreenTop;
			}
		}

		// Measure and layout

		public void Measure (int widthMeasureSpec, int heightMeasureSpec)
		{
			// Android skips OnMeasure when the specs equal those of the last pass and no layout
			// was requested. This stub calls OnMeasure on every Measure call, though, like
			// Android, it throws when OnMeasure never calls SetMeasuredDimension.
			_measuredDimensionSet = false;
			OnMeasure (widthMeasureSpec, heightMeasureSpec);
			if (!_measuredDimensionSet)
				throw new Java.Lang.IllegalStateException (GetType ().Name + "#onMeasure() did not set the measured dimension by calling setMeasuredDimension()");
		}

		protected virtual void OnMeasure (int widthMeasureSpec, int heightMeasureSpec)
		{
			SetMeasuredDimension (GetDefaultSize (SuggestedMinimumWidth, widthMeasureSpec),
				GetDefaultSize (SuggestedMinimumHeight, heightMeasureSpec));
		}

		protected void SetMeasuredDimension (int measuredWidth, int measuredHeight)
		{
			MeasuredWidth = measuredWidth;
			MeasuredHeight = measuredHeight;
			_measuredDimensionSet = true;
		}

		/// <summary>Android's default: the given size when unspecified, else the spec's size.</summary>
		public static int GetDefaultSize (int size, int measureSpec)
		{
			return MeasureSpec.GetMode (measureSpec) == MeasureSpecMode.Unspecified ? size : MeasureSpec.GetSize (measureSpec);
		}

		public static int ResolveSize (int size, int measureSpec)
		{
			int specSize = MeasureSpec.GetSize (measureSpec);
			switch (MeasureSpec.GetMode (measureSpec)) {
			case MeasureSpecMode.Exactly: return specSize;
			case MeasureSpecMode.AtMost: return Math.Min (size, specSize);
			default: return size;
			}
		}

		public bool IsLayoutRequested { get { return _layoutRequested; } }

		public virtual void RequestLayout ()
		{
			_layoutRequested = true;
			if (Parent != null && !Parent.IsLayoutRequested)
				Parent.RequestLayout ();
		}

		public void Layout (int l, int t, int r, int b)
		{
			int oldWidth = Width, oldHeight = Height;
			bool changed = l != Left || t != Top || r != Right || b != Bottom;
			if (changed) {
				InvalidateParent ();
				Left = l;
				Top = t;
				Right = r;
				Bottom = b;
				if (Width != oldWidth || Height != oldHeight)
					OnSizeChanged (Width, Height, oldWidth, oldHeight);
				Invalidate ();
			}
			// Android calls OnLayout only when the frame changed or a layout was requested. Here
			// OnLayout runs on every Layout call, so overrides also get called with changed false
			// on repeat passes.
			OnLayout (changed, l, t, r, b);
			_layoutRequested = false;
		}

		protected virtual void OnLayout (bool changed, int left, int top, int right, int bottom)
		{
		}

		protected virtual void OnSizeChanged (int w, int h, int oldw, int oldh)
		{
		}

		// Drawing

		public void SetWillNotDraw (bool willNotDraw)
		{
			_willNotDraw = willNotDraw;
		}

		public void Invalidate ()
		{
			for (View v = this; v != null; v = v.Parent as View)
				v.Dirty = true;
		}

		void InvalidateParent ()
		{
			var parent = Parent as View;
			if (parent != null)
				parent.Invalidate ();
		}

		/// <summary>Background, then OnDraw (skipped, as on Android, when the view will not draw and has no background), then the children.</summary>
		public virtual void Draw (Canvas canvas)
		{
			if (_background != null) {
				_background.SetBounds (0, 0, Width, Height);
				canvas.Save ();
				canvas.Translate (ScrollX, ScrollY);
				_background.Draw (canvas);
				canvas.Restore ();
			}
			if (!_willNotDraw || _background != null)
				OnDraw (canvas);
			// Android also draws the foreground and the scroll bars after the children. This stub
			// draws only the background, the content and the children.
			DispatchDraw (canvas);
			Dirty = false;
		}

		protected virtual void OnDraw (Canvas canvas)
		{
		}

		protected virtual void DispatchDraw (Canvas canvas)
		{
		}

		// Focus

		public bool IsFocused { get { return _focused; } }
		public bool HasFocus { get { return FindFocus () != null; } }

		public virtual View FindFocus ()
		{
			return _focused ? this : null;
		}

		public bool RequestFocus ()
		{
			return RequestFocus (FocusSearchDirection.Down);
		}

		public virtual bool RequestFocus (FocusSearchDirection direction)
		{
			return RequestFocusSelf (direction);
		}

		/// <summary>Takes focus when focusable (in touch mode: focusable in touch mode), enabled and visible; the view that had it loses it.</summary>
		internal bool RequestFocusSelf (FocusSearchDirection direction)
		{
			if (!_focusable || !_enabled || _visibility != ViewStates.Visible)
				return false;
			if (IsInTouchMode && !_focusableInTouchMode)
				return false;
			for (var p = Parent as View; p != null; p = p.Parent as View)
				if (p._visibility != ViewStates.Visible)
					return false;
			if (_focused)
				return true;
			var old = RootView.FindFocus ();
			if (old != null)
				old.SetFocused (false);
			SetFocused (true);
			return true;
		}

		internal void SetFocused (bool focused)
		{
			if (_focused == focused)
				return;
			_focused = focused;
			Invalidate ();
			OnFocusChanged (focused, FocusSearchDirection.Down, null);
		}

		public event EventHandler<FocusChangeEventArgs> FocusChange;

		protected virtual void OnFocusChanged (bool gainFocus, FocusSearchDirection direction, Rect previouslyFocusedRect)
		{
			var handler = FocusChange;
			if (handler != null)
				handler (this, new FocusChangeEventArgs (gainFocus));
		}

		// Finding views

		public View FindViewById (int id)
		{
			return id == NoId ? null : FindViewTraversal (id);
		}

		internal virtual View FindViewTraversal (int id)
		{
			return Id == id ? this : null;
		}

		// Clicks and touches

		/// <summary>As on Android, subscribing makes the view clickable.</summary>
		public event EventHandler Click {
			add {
				_click += value;
				Clickable = true;
			}
			remove { _click -= value; }
		}

		public event EventHandler<TouchEventArgs> Touch;
		public event EventHandler<KeyEventArgs> KeyPress;

		public virtual bool PerformClick ()
		{
			var handler = _click;
			if (handler == null)
				return false;
			handler (this, EventArgs.Empty);
			return true;
		}

		/// <summary>Touch listeners first (enabled views only; Handled, true unless set otherwise, ends it), then OnTouchEvent.</summary>
		public virtual bool DispatchTouchEvent (MotionEvent e)
		{
			var handler = Touch;
			if (handler != null && _enabled) {
				var args = new TouchEventArgs (true, e);
				handler (this, args);
				if (args.Handled)
					return true;
			}
			return OnTouchEvent (e);
		}

		/// <summary>A clickable view takes the gesture; on Up it takes focus if it is focusable in touch mode and has none, else posts its click.</summary>
		public virtual bool OnTouchEvent (MotionEvent e)
		{
			bool clickable = Clickable || LongClickable;
			if (!_enabled) {
				if (e.ActionMasked == MotionEventActions.Up)
					Pressed = false;
				return clickable;
			}
			if (!clickable)
				return false;
			switch (e.ActionMasked) {
			// Android also starts a long-press timer on Down for long-clickable views and can
			// delay the pressed state inside scrolling containers. This stub sets Pressed at once
			// and never fires a long click.
			case MotionEventActions.Down:
				Pressed = true;
				break;
			case MotionEventActions.Move:
				float slop = ViewConfiguration.Get (Context).ScaledTouchSlop;
				if (e.GetX () < -slop || e.GetY () < -slop || e.GetX () >= Width + slop || e.GetY () >= Height + slop)
					Pressed = false;
				break;
			case MotionEventActions.Up:
				if (_pressed) {
					bool focusTaken = false;
					if (_focusable && _focusableInTouchMode && !_focused)
						focusTaken = RequestFocus ();
					Pressed = false;
					if (!focusTaken && !Post (() => PerformClick ()))
						PerformClick ();
				}
				break;
			case MotionEventActions.Cancel:
				Pressed = false;
				break;
			}
			return true;
		}

		// Keys

		/// <summary>KeyPress listeners first (Handled, true unless set otherwise, ends it), then OnKeyDown / OnKeyUp / OnKeyMultiple.</summary>
		public virtual bool DispatchKeyEvent (KeyEvent e)
		{
			var handler = KeyPress;
			if (handler != null && _enabled) {
				var args = new KeyEventArgs (true, e.KeyCode, e);
				handler (this, args);
				if (args.Handled)
					return true;
			}
			switch (e.Action) {
			case KeyEventActions.Down: return OnKeyDown (e.KeyCode, e);
			case KeyEventActions.Up: return OnKeyUp (e.KeyCode, e);
			default: return OnKeyMultiple (e.KeyCode, Math.Max (1, e.RepeatCount), e);
			}
		}

		static bool IsConfirmKey (Keycode keyCode)
		{
			return keyCode == Keycode.DpadCenter || keyCode == Keycode.Enter || keyCode == Keycode.NumpadEnter || keyCode == Keycode.Space;
		}

		public virtual bool OnKeyDown (Keycode keyCode, KeyEvent e)
		{
			// In Android a disabled view still consumes confirm keys, returning true from
			// OnKeyDown and OnKeyUp. Here a disabled view returns false, so the key stays
			// unhandled.
			if (IsConfirmKey (keyCode) && _enabled && Clickable) {
				Pressed = true;
				return true;
			}
			return false;
		}

		public virtual bool OnKeyUp (Keycode keyCode, KeyEvent e)
		{
			if (IsConfirmKey (keyCode) && _enabled && Clickable && _pressed) {
				Pressed = false;
				PerformClick ();
				return true;
			}
			return false;
		}

		public virtual bool OnKeyMultiple (Keycode keyCode, int repeatCount, KeyEvent e)
		{
			return false;
		}
	}

	public class ViewConfiguration : Java.Lang.Object
	{
		readonly float _density;

		ViewConfiguration (float density)
		{
			_density = density;
		}

		public static ViewConfiguration Get (Context context)
		{
			return new ViewConfiguration (context.Resources.DisplayMetrics.Density);
		}

		public int ScaledTouchSlop { get { return (int)(8 * _density + 0.5f); } }
	}
}
