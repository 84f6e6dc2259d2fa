// Stand-in for the Android platform (Xamarin.Android API): Dialog and AlertDialog, shown in a
// floating window that the host lays out over the activity. A button click runs its handler,
// then dismisses; the dismiss listener runs from the main looper, as on Android.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
	public class Dialog : Java.Lang.Object, IDialogInterface
	{
		readonly Context _context;
		readonly Window _window;
		readonly DialogPanel _panel;
		bool _created;
		bool _showing;
		bool _cancelable = true;
		bool _canceledOnTouchOutside = true;
		IDialogInterfaceOnDismissListener _dismissListener;
		internal TextView TitleView;
		internal string TitleText;

		public Dialog (Context context)
		{
			_context = context;
			_window = new Window (context);
			_window.Owner = this;
			_window.IsFloating = true;
			_window.SetLayout (ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
			_window.Decor.SetBackgroundColor (Color.White);
			_panel = new DialogPanel (context);
		}

		public Context Context { get { return _context; } }
		public Window Window { get { return _window; } }

		public event EventHandler DismissEvent;
		public event EventHandler CancelEvent;
		public event EventHandler ShowEvent;

		public virtual void SetTitle (string title)
		{
			TitleText = title;
			if (TitleView != null)
				TitleView.Text = title ?? "";
		}

		internal View ContentView;

		public bool RequestWindowFeature (int featureId)
		{
			return _window.RequestFeature ((WindowFeatures)featureId);
		}

		public void SetCancelable (bool flag) { _cancelable = flag; }

		public void SetCanceledOnTouchOutside (bool cancel)
		{
			if (cancel)
				_cancelable = true;
			_canceledOnTouchOutside = cancel;
		}

		public void SetOnDismissListener (IDialogInterfaceOnDismissListener listener) { _dismissListener = listener; }

		/// <summary>
		/// This stub builds the content here. On Android, Dialog.onCreate does nothing and
		/// setContentView supplies the content, so here a subclass that overrides OnCreate without
		/// calling the base shows an empty window.
		/// </summary>
		protected virtual void OnCreate (Bundle savedInstanceState)
		{
			InstallContent ();
		}

		protected virtual void OnStart () { }
		protected virtual void OnStop () { }

		/// <summary>The panel: title (unless empty or NoTitle), then the content.</summary>
		internal virtual void InstallContent ()
		{
			_panel.RemoveAllViews ();
			AddTitle (_panel);
			if (ContentView != null) {
				var parent = ContentView.Parent as ViewGroup;
				if (parent != null)
					parent.RemoveView (ContentView);
				_panel.AddView (ContentView);
				_panel.Fill = ContentView;
			}
			InstallPanel ();
		}

		internal DialogPanel Panel { get { return _panel; } }

		internal void InstallPanel ()
		{
			if (_panel.Parent == null)
				_window.SetContentView (_panel);
		}

		internal void AddTitle (ViewGroup panel)
		{
			TitleView = null;
			if (string.IsNullOrEmpty (TitleText) || _window.HasFeature (WindowFeatures.NoTitle))
				return;
			float density = _context.Resources.DisplayMetrics.Density;
			TitleView = new TextView (_context) { Text = TitleText };
			TitleView.SetTextSize (Android.Util.ComplexUnitType.Sp, 20);
			TitleView.SetPadding ((int)(24 * density), (int)(20 * density), (int)(24 * density), (int)(8 * density));
			panel.AddView (TitleView);
		}

		public void Create ()
		{
			if (_created)
				return;
			_created = true;
			OnCreate (null);
		}

		public virtual void Show ()
		{
			if (_showing)
				return;
			Create ();
			OnStart ();
			_showing = true;
			Android.Host.HostState.ShowWindow (_window);
			// ShowEvent runs synchronously inside Show here. Android delivers the show listener
			// through a message, after show has returned.
			var handler = ShowEvent;
			if (handler != null)
				handler (this, EventArgs.Empty);
		}

		public virtual void Dismiss ()
		{
			if (!_showing)
				return;
			_showing = false;
			Android.Host.HostState.HideWindow (_window);
			OnStop ();
			Action notify = () => {
				var handler = DismissEvent;
				if (handler != null)
					handler (this, EventArgs.Empty);
				if (_dismissListener != null)
					_dismissListener.OnDismiss (this);
			};
			var looper = Looper.MainLooper;
			if (looper != null)
				new Handler (looper).Post (notify);
			else
				notify ();
		}

		public virtual void Cancel ()
		{
			// CancelEvent runs synchronously here, before the dismiss. Android delivers the cancel
			// listener through a message.
			var handler = CancelEvent;
			if (handler != null)
				handler (this, EventArgs.Empty);
			Dismiss ();
		}

		public virtual void OnBackPressed ()
		{
			if (_cancelable)
				Cancel ();
		}

		/// <summary>A touch outside the window cancels the dialog when it is cancelable on touch outside.</summary>
		public virtual bool OnTouchEvent (MotionEvent e)
		{
			if (_showing && _cancelable && _canceledOnTouchOutside && e.ActionMasked == MotionEventActions.Up) {
				var decor = _window.DecorView;
				if (e.GetX () < 0 || e.GetY () < 0 || e.GetX () >= decor.Width || e.GetY () >= decor.Height) {
					Cancel ();
					return true;
				}
			}
			return false;
		}

		public virtual bool DispatchTouchEvent (MotionEvent ev)
		{
			if (_window.Decor.DispatchTouchEvent (ev))
				return true;
			return OnTouchEvent (ev);
		}

		public virtual bool DispatchKeyEvent (KeyEvent e)
		{
			if (_window.Decor.DispatchKeyEvent (e))
				return true;
			if (e.KeyCode == Keycode.Back && e.Action == KeyEventActions.Up) {
				OnBackPressed ();
				return true;
			}
			return e.KeyCode == Keycode.Back;
		}
	}

	public class AlertDialog : Dialog
	{
		sealed class ButtonSpec
		{
			public string Text;
			public EventHandler<DialogClickEventArgs> Handler;
		}

		readonly Dictionary<int, ButtonSpec> _buttonSpecs = new Dictionary<int, ButtonSpec> ();
		readonly Dictionary<int, Button> _buttons = new Dictionary<int, Button> ();
		internal string MessageText;
		internal TextView MessageView;

		protected internal AlertDialog (Context context) : base (context)
		{
		}

		public void SetMessage (string message)
		{
			MessageText = message;
			if (MessageView != null)
				MessageView.Text = message ?? "";
		}

		public void SetView (View view)
		{
			ContentView = view;
		}

		public void SetButton (int whichButton, string text, EventHandler<DialogClickEventArgs> handler)
		{
			_buttonSpecs [whichButton] = new ButtonSpec { Text = text, Handler = handler };
		}

		/// <summary>The dialog's button (DialogButtonType.Positive, Negative or Neutral) once created, else null.</summary>
		public Button GetButton (int whichButton)
		{
			Button button;
			return _buttons.TryGetValue (whichButton, out button) ? button : null;
		}

		internal IEnumerable<KeyValuePair<int, Button>> Buttons { get { return _buttons; } }

		/// <summary>Title, message, the custom view (which takes the height left) and the button bar.</summary>
		internal override void InstallContent ()
		{
			var panel = Panel;
			panel.RemoveAllViews ();
			panel.Fill = null;
			AddTitle (panel);
			float density = Context.Resources.DisplayMetrics.Density;
			MessageView = null;
			if (!string.IsNullOrEmpty (MessageText)) {
				MessageView = new TextView (Context) { Text = MessageText, Id = Android.Resource.Id.Message };
				MessageView.SetTextSize (Android.Util.ComplexUnitType.Sp, 16);
				MessageView.SetPadding ((int)(24 * density), (int)(12 * density), (int)(24 * density), (int)(12 * density));
				panel.AddView (MessageView);
			}
			if (ContentView != null) {
				var parent = ContentView.Parent as ViewGroup;
				if (parent != null)
					parent.RemoveView (ContentView);
				var frame = new FrameLayout (Context);
				frame.AddView (ContentView, new ViewGroup.LayoutParams (ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
				panel.AddView (frame);
				panel.Fill = frame;
			}
			_buttons.Clear ();
			if (_buttonSpecs.Count > 0) {
				var bar = new ButtonBar (Context);
				foreach (var which in new [] { (int)DialogButtonType.Neutral, (int)DialogButtonType.Negative, (int)DialogButtonType.Positive }) {
					ButtonSpec spec;
					if (!_buttonSpecs.TryGetValue (which, out spec))
						continue;
					var button = new Button (Context) { Text = spec.Text };
					button.Id = which == (int)DialogButtonType.Positive ? Android.Resource.Id.Button1
						: which == (int)DialogButtonType.Negative ? Android.Resource.Id.Button2 : Android.Resource.Id.Button3;
					int w = which;
					button.Click += (s, e) => {
						if (spec.Handler != null)
							spec.Handler (this, new DialogClickEventArgs (w));
						// Dismiss runs synchronously, right after the handler, inside the click.
						// Android's AlertDialog posts the dismiss as a message once the handler
						// returns.
						Dismiss ();
					};
					_buttons [which] = button;
					bar.AddView (button);
				}
				panel.AddView (bar);
			}
			InstallPanel ();
		}

		public class Builder : Java.Lang.Object
		{
			readonly Context _context;
			string _title;
			string _message;
			View _view;
			bool _cancelable = true;
			readonly List<KeyValuePair<int, KeyValuePair<string, EventHandler<DialogClickEventArgs>>>> _buttons =
				new List<KeyValuePair<int, KeyValuePair<string, EventHandler<DialogClickEventArgs>>>> ();

			public Builder (Context context)
			{
				_context = context;
			}

			public Builder SetTitle (string title) { _title = title; return this; }
			public Builder SetMessage (string message) { _message = message; return this; }
			public Builder SetView (View view) { _view = view; return this; }

			Builder Button (DialogButtonType which, string text, EventHandler<DialogClickEventArgs> handler)
			{
				_buttons.RemoveAll (b => b.Key == (int)which);
				_buttons.Add (new KeyValuePair<int, KeyValuePair<string, EventHandler<DialogClickEventArgs>>> ((int)which,
					new KeyValuePair<string, EventHandler<DialogClickEventArgs>> (text, handler)));
				return this;
			}

			public Builder SetPositiveButton (string text, EventHandler<DialogClickEventArgs> handler) { return Button (DialogButtonType.Positive, text, handler); }
			public Builder SetPositiveButton (int textId, EventHandler<DialogClickEventArgs> handler) { return SetPositiveButton (_context.Resources.GetString (textId), handler); }
			public Builder SetNegativeButton (string text, EventHandler<DialogClickEventArgs> handler) { return Button (DialogButtonType.Negative, text, handler); }
			public Builder SetNegativeButton (int textId, EventHandler<DialogClickEventArgs> handler) { return SetNegativeButton (_context.Resources.GetString (textId), handler); }
			public Builder SetNeutralButton (string text, EventHandler<DialogClickEventArgs> handler) { return Button (DialogButtonType.Neutral, text, handler); }

			public AlertDialog Create ()
			{
				var dialog = new AlertDialog (_context);
				dialog.SetTitle (_title);
				dialog.SetMessage (_message);
				dialog.SetView (_view);
				dialog.SetCancelable (_cancelable);
				dialog.SetCanceledOnTouchOutside (_cancelable);
				foreach (var b in _buttons)
					dialog.SetButton (b.Key, b.Value.Key, b.Value.Value);
				return dialog;
			}
		}
	}

	/// <summary>Stacks a dialog's parts top to bottom at the window's width; the Fill child takes the height left.</summary>
	internal sealed class DialogPanel : ViewGroup
	{
		public View Fill;

		public DialogPanel (Context context) : base (context)
		{
		}

		protected override void OnMeasure (int widthMeasureSpec, int heightMeasureSpec)
		{
			var widthMode = MeasureSpec.GetMode (widthMeasureSpec);
			var heightMode = MeasureSpec.GetMode (heightMeasureSpec);
			int widthSize = MeasureSpec.GetSize (widthMeasureSpec);
			int heightSize = MeasureSpec.GetSize (heightMeasureSpec);

			int width = widthSize;
			if (widthMode != MeasureSpecMode.Exactly) {
				width = 0;
				for (int i = 0; i < ChildCount; i++) {
					var child = GetChildAt (i);
					child.Measure (MeasureSpec.MakeMeasureSpec (widthSize, widthMode), MeasureSpec.MakeMeasureSpec (heightSize, heightMode));
					width = Math.Max (width, child.MeasuredWidth);
				}
			}
			int exactWidth = MeasureSpec.MakeMeasureSpec (width, MeasureSpecMode.Exactly);
			int used = 0;
			for (int i = 0; i < ChildCount; i++) {
				var child = GetChildAt (i);
				if (child == Fill)
					continue;
				child.Measure (exactWidth, MeasureSpec.MakeMeasureSpec (0, MeasureSpecMode.Unspecified));
				used += child.MeasuredHeight;
			}
			if (Fill != null) {
				int left = Math.Max (0, heightSize - used);
				var mode = heightMode == MeasureSpecMode.Unspecified ? MeasureSpecMode.Unspecified : heightMode;
				Fill.Measure (exactWidth, MeasureSpec.MakeMeasureSpec (left, mode));
				used += Fill.MeasuredHeight;
			}
			SetMeasuredDimension (width, heightMode == MeasureSpecMode.Exactly ? heightSize : heightMode == MeasureSpecMode.AtMost ? Math.Min (used, heightSize) : used);
		}

		protected override void OnLayout (bool changed, int l, int t, int r, int b)
		{
			int y = 0;
			for (int i = 0; i < ChildCount; i++) {
				var child = GetChildAt (i);
				int height = child.MeasuredHeight;
				if (child == Fill)
					height = Math.Max (0, Math.Min (height, (b - t) - y - RemainingAfter (i)));
				child.Layout (0, y, child.MeasuredWidth, y + height);
				y += height;
			}
		}

		int RemainingAfter (int index)
		{
			int height = 0;
			for (int i = index + 1; i < ChildCount; i++)
				height += GetChildAt (i).MeasuredHeight;
			return height;
		}
	}

	/// <summary>The dialog buttons in a row: neutral at the left, negative then positive at the right.</summary>
	internal sealed class ButtonBar : ViewGroup
	{
		public ButtonBar (Context context) : base (context)
		{
			int padding = (int)(8 * context.Resources.DisplayMetrics.Density);
			SetPadding (padding, padding, padding, padding);
		}

		protected override void OnMeasure (int widthMeasureSpec, int heightMeasureSpec)
		{
			int total = 0, height = 0;
			for (int i = 0; i < ChildCount; i++) {
				var child = GetChildAt (i);
				child.Measure (MeasureSpec.MakeMeasureSpec (MeasureSpec.GetSize (widthMeasureSpec), MeasureSpecMode.AtMost),
					MeasureSpec.MakeMeasureSpec (0, MeasureSpecMode.Unspecified));
				total += child.MeasuredWidth;
				height = Math.Max (height, child.MeasuredHeight);
			}
			SetMeasuredDimension (ResolveSize (total + PaddingLeft + PaddingRight, widthMeasureSpec), height + PaddingTop + PaddingBottom);
		}

		protected override void OnLayout (bool changed, int l, int t, int r, int b)
		{
			int right = (r - l) - PaddingRight;
			for (int i = ChildCount - 1; i >= 0; i--) {
				var child = GetChildAt (i);
				bool neutral = child.Id == Android.Resource.Id.Button3;
				int x = neutral ? PaddingLeft : right - child.MeasuredWidth;
				child.Layout (x, PaddingTop, x + child.MeasuredWidth, PaddingTop + child.MeasuredHeight);
				if (!neutral)
					right = x;
			}
		}
	}
}
