/*
 * Hosts an XView inside an Android ViewGroup and keeps the two in step. Property changes on the
 * XView arrive through one PropertyChanged subscription and are routed by name to per-property
 * handlers. Those handlers update this view or its content control, a child native View that
 * subclasses assign. Size and position come from outside through ViewRect, which lays out this
 * view and then measures and places the content control in the XView's ContentRect; Android's own
 * OnLayout pass places nothing. Touches and clicks on the content control become XView UI events,
 * and drawing is handed to the XView through an XGraphics wrapper around the canvas.
 */
using System;
using System.Drawing;

using Android.OS;
using Android.App;
using Android.Views;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Views.InputMethods;
using Android.Widget;

using XLib;
using XLib.Drawing;
using XLib.Views;
using XLib.Native;
using XLib.Native.Views;
using XLibAndroid.Drawing;

using Color = Android.Graphics.Color;
using Point = System.Drawing.Point;

namespace XLibAndroid.Native.Views
{
	public class AndroidBaseView : ViewGroup, INativeView
	{
		/// <summary>
		/// Appended by OnXViewTextChanged to the text it pushes into a TextView content control, so
		/// the shown text is one character longer than the XView's Text.
		/// </summary>
		protected static string ZERO_WIDTH_SPACE = "\u200B"; // unicode zero width space

		/// <summary>
		/// The XView this native view mirrors; set once in the constructor and not replaced
		/// afterwards.
		/// </summary>
		private XView _xView;
		/// <summary>
		/// Last rectangle given to ViewRect, as passed on to Layout; it is the empty rectangle
		/// until the first assignment.
		/// </summary>
		private Rectangle _viewRect;

		// This is the view that process default event handling 
		// For example a TextView or other touchable control
		protected View _contentControl;

		/*
		 * 
		 * Contructor 
		 * 
		 */
		public AndroidBaseView (Context context, XView xView) : base (context)
		{
			// The lambda is not stored, so this subscription cannot be detached later.
			_xView = xView;
			_xView.PropertyChanged += (s, e) => OnXViewPropertyChanged(e.PropertyName);

			// The native id is the XView ObjectId.
			Id = xView.ObjectId;

			// ViewGroups skip OnDraw by default; clearing the will-not-draw flag lets OnDraw pass
			// drawing on to the XView.
			SetWillNotDraw (false);
			Clickable = true;
			SetBackgroundColor (Color.Transparent);

			// Brings the native state in line with the XView's current Enabled, Visible and
			// NativeBorder values, since PropertyChanged only reports later changes. These virtual
			// calls run before any subclass constructor body has run.
			OnXViewEnabledChanged ();
			OnXViewVisibleChanged ();
			OnXViewNativeBorderChanged ();
		}

		protected View ContentControl
		{
			get { return _contentControl; }
			// Moving the click, touch and focus handlers from the old control to the new one stops
			// a replaced control from still feeding events into the XView. It also means that
			// assigning the same control again does not attach the handlers twice.
			set
			{
				if (_contentControl != null)
				{
					RemoveDefaultClickListeners (_contentControl);
					_contentControl.FocusChange -= Control_FocusChange;
				}

				_contentControl = value;

				if (_contentControl != null)
				{
					AddDefaultClickListeners (_contentControl);
					_contentControl.FocusChange += Control_FocusChange;
				}
			}
		}

		private void Control_FocusChange (object sender, View.FocusChangeEventArgs e)
		{
			// Android focus changes on the content control are written back to the XView's Focused
			// property.
			_xView.Focused = e.HasFocus;
		}

		#region INativeView implementation

		public XView XView
		{
			get { return _xView; }
		}

		public virtual Rectangle ViewRect
		{
			get { return _viewRect; }
			// Only a changed rectangle triggers work: the changing hook, a native Layout to the
			// new bounds, then OnContentRectChanged to place the content control. Assigning an
			// equal rectangle does nothing, even if the XView's ContentRect has changed in the
			// meantime.
			set
			{
				// We set our value
				if (_viewRect != value)
				{
					OnContentRectChanging ();
					_viewRect = value;
					Layout (_viewRect.Left, _viewRect.Top, _viewRect.Right, _viewRect.Bottom);
					OnContentRectChanged ();
				}
			}
		}

		/// <summary>
		/// Asks the content control how big it wants to be. An unconstrained dimension is measured
		/// with an Unspecified spec and a bounded one with AtMost. For example, 200 wide by
		/// unconstrained measures at most 200 wide with any height, and the control's measured
		/// width and height come back. Without a content control the size is empty.
		/// </summary>
		public virtual Size GetPreferredContentSize (Size availableSize)
		{
			if (ContentControl == null)
			{
				return Size.Empty;
			}

			int widthMeasureSpec = XObject.IsUnconstrained (availableSize.Width) ?
				MeasureSpec.MakeMeasureSpec (0, MeasureSpecMode.Unspecified) :  // unconstrained...
				MeasureSpec.MakeMeasureSpec (availableSize.Width, MeasureSpecMode.AtMost);
			
			int heightMeasureSpec = XObject.IsUnconstrained (availableSize.Height) ?
				MeasureSpec.MakeMeasureSpec (0, MeasureSpecMode.Unspecified) : // unconstrained...
				MeasureSpec.MakeMeasureSpec (availableSize.Height, MeasureSpecMode.AtMost);
			
			ContentControl.Measure (widthMeasureSpec, heightMeasureSpec);

			return new Size (ContentControl.MeasuredWidth, ContentControl.MeasuredHeight); 
		}

		/// <summary>
		/// Renders this view, children included, onto a new ARGB bitmap of its current Width and
		/// Height by calling Draw with a canvas over that bitmap.
		/// </summary>
		public virtual XLib.Drawing.XBitmap ToBitmap ()
		{
			var settableBitmap = Bitmap.CreateBitmap (Width, Height, Bitmap.Config.Argb8888);
			settableBitmap.EraseColor (Color.White.ToArgb ()); // needed to ensure non-transparent
			var canvas = new Canvas (settableBitmap);

			Draw (canvas);

			return new AndroidBitmap (settableBitmap);
		}

		public void SuspendLayout ()
		{
		}

		public void ResumeLayout ()
		{
		}

		/// <summary>
		/// Exposes the base Invalidate under the INativeView member; it only asks Android to redraw
		/// this view.
		/// </summary>
		public new void Invalidate ()
		{
			base.Invalidate ();
		}

		/// <summary>
		/// Reports the content control's focus when there is one, otherwise this view's own.
		/// </summary>
		public bool Focused
		{
			get
			{
				if (ContentControl != null)
				{
					return ContentControl.IsFocused;
				} 
				return IsFocused;
			}
		}

		public virtual void Focus ()
		{
			if (ContentControl != null)
			{
				ContentControl.RequestFocus ();
				return;
			}
			RequestFocus ();
		}

		public virtual bool SupportsPadding
		{
			get { return false; }
		}

		public virtual void OnContentRectChanging ()
		{
		}

		/// <summary>
		/// Places the content control in the XView's ContentRect. It is re-measured with Exactly
		/// specs only when its last measured size differs; for example, a control measured at
		/// 120x40 against a 100x40 rect is measured again at 100x40 before Layout.
		/// </summary>
		public virtual void OnContentRectChanged ()
		{
			if (ContentControl != null)
			{
				Rectangle contentRect = _xView.ContentRect;

				if (ContentControl.MeasuredWidth != contentRect.Width || 
					ContentControl.MeasuredHeight != contentRect.Height)
				{
					var widthMeasureSpec = MeasureSpec.MakeMeasureSpec (contentRect.Width, 
						MeasureSpecMode.Exactly);
					var heightMeasureSpec = MeasureSpec.MakeMeasureSpec (contentRect.Height, 
						MeasureSpecMode.Exactly);
					ContentControl.Measure (widthMeasureSpec, heightMeasureSpec);
				}

				ContentControl.Layout (contentRect.Left, contentRect.Top, contentRect.Right, contentRect.Bottom);
			}
		}

		public virtual void SaveInstanceState (ISettings state, string objectPath)
		{
		}

		public virtual void RestoreInstanceState (ISettings state, string objectPath)
		{
		}

		#endregion

		#region XView property changed handlers

		/// <summary>
		/// Routes a property name to its handler; any name without a case here, and null, is
		/// ignored.
		/// </summary>
		protected virtual void OnXViewPropertyChanged (string propertyName)
		{
			if (propertyName == "Text")
			{
				OnXViewTextChanged ();
			} 
			else if (propertyName == "Font")
			{
				OnXViewFontChanged ();
			} 
			else if (propertyName == "Enabled")
			{
				OnXViewEnabledChanged ();
			} 
			else if (propertyName == "Visible")
			{
				OnXViewVisibleChanged ();
			} 
			else if (propertyName == "BackColor")
			{
				OnXViewBackColorChanged ();
			} 
			else if (propertyName == "ForeColor")
			{
				OnXViewForeColorChanged ();
			} 
			else if (propertyName == "NativeBorder")
			{
				OnXViewNativeBorderChanged ();
			} 
			else if (propertyName == "Padding")
			{
				OnXViewPaddingChanged ();
			}
		}

		/// <summary>
		/// Only a TextView content control receives the text, with ZERO_WIDTH_SPACE appended; for
		/// other content controls the view is just redrawn.
		/// </summary>
		protected virtual void OnXViewTextChanged ()
		{
			if (ContentControl is TextView)
			{
				((TextView)ContentControl).Text = _xView.Text + ZERO_WIDTH_SPACE;
			}
			Invalidate ();
		}

		protected virtual void OnXViewFontChanged ()
		{
			if (ContentControl is TextView)
			{
				SetTextViewFontProperties ((TextView)ContentControl, XView.Font);
			}
			Invalidate ();
		}

		protected virtual void OnXViewEnabledChanged ()
		{
			// Applies to this view and every descendant; see SetViewAndChildrenEnabled for how
			// nested XViews keep their own value.
			SetViewAndChildrenEnabled (this, _xView.Enabled);
		}

		protected virtual void OnXViewVisibleChanged ()
		{
			// Hidden maps to Invisible, not Gone, so the view keeps its bounds while not shown.
			Visibility = _xView.Visible ? ViewStates.Visible : ViewStates.Invisible;
		}

		protected virtual void OnXViewBackColorChanged ()
		{
			// Only a redraw is requested; no native background color is set here.
			Invalidate ();
		}

		protected virtual void OnXViewForeColorChanged ()
		{
			if (ContentControl is TextView)
			{
				((TextView)ContentControl).SetTextColor (_xView.ForeColor.ToAndroidColor ());
			}
			Invalidate ();
		}

		protected virtual void OnXViewNativeBorderChanged ()
		{
			// A native border is a white fill with a one-pixel black stroke set as the background
			// drawable. Turning it off clears the background, which also drops the transparent
			// color set in the constructor.
			if (_xView.NativeBorder)
			{
				var shape = new GradientDrawable ();
				shape.SetColor ((int)Color.White);
				shape.SetStroke (1, Color.Black);

				// The Background setter maps to setBackground, added in API 16 (Jelly Bean); older
				// devices need SetBackgroundDrawable.
				if (Build.VERSION.SdkInt < BuildVersionCodes.JellyBean)
				{
					SetBackgroundDrawable (shape);
				} 
				else
				{
					Background = shape;
				}
			} 
			else
			{
				if (Build.VERSION.SdkInt < BuildVersionCodes.JellyBean)
				{
					SetBackgroundDrawable (null);
				} 
				else
				{
					Background = null;
				}
			}
		}

		protected virtual void OnXViewPaddingChanged ()
		{
			// Override in Button
		}

		#endregion

		#region Click processing 

		protected void AddDefaultClickListeners (View control)
		{
			// These handlers always report against this view's XView, whichever control raised the
			// event.
			control.Click += _common_Click;
			control.Touch += _common_Touch;
		}

		protected void RemoveDefaultClickListeners (View control)
		{
			control.Click -= _common_Click;
			control.Touch -= _common_Touch;
		}

		/// <summary>
		/// Point of the most recent touch Up on the content control; it stays the empty (0,0) point
		/// until the first Up.
		/// </summary>
		Point _lastMouseUp = new Point ();

		/// <summary>
		/// Android performs a click after the Up of the same tap, so the Click is reported at the
		/// point that Up recorded. No Click is sent before any Up has been seen, or when the last
		/// Up landed exactly at (0,0).
		/// </summary>
		void _common_Click (object sender, System.EventArgs e)
		{
			try
			{
				if (!_lastMouseUp.IsEmpty)
				{
					// XLib were only treat Up as Click requiring a MouseUpEvent for the point
					_xView.Notify (XViewUIEventType.Click, _lastMouseUp);
				}
			}
			catch (Exception ex)
			{
				// Exceptions from XView handlers are logged and not rethrown into Android's event
				// dispatch.
				XLog.Error (ex);
			}
		}

		/// <summary>
		/// Maps the touch action to an XView UI event. Down, Move and Up carry the touch position
		/// truncated to whole pixels, and Cancel carries none. Other actions, such as a second
		/// finger going down, create no event and leave the touch unhandled.
		/// </summary>
		void _common_Touch (object sender, View.TouchEventArgs touchEvent)
		{
			try
			{
				XViewUIEventArgs args = null;

				switch (touchEvent.Event.ActionMasked)
				{
					case MotionEventActions.Down:
						args = new XViewUIEventArgs (_xView, XViewUIEventType.MouseDown, 
							new Point ((int)touchEvent.Event.GetX (), (int)touchEvent.Event.GetY ()));

						// Down also requests focus for the touched control when it is enabled and
						// focusable.
						var control = sender as View;
						if (control != null && control.Enabled && control.Focusable)
						{
							control.RequestFocus ();
						}
						break;

					case MotionEventActions.Move:
						args = new XViewUIEventArgs (_xView, XViewUIEventType.MouseMove, 
							new Point ((int)touchEvent.Event.GetX (), (int)touchEvent.Event.GetY ()));
						break;

					case MotionEventActions.Up:
						_lastMouseUp = new Point ((int)touchEvent.Event.GetX (), (int)touchEvent.Event.GetY ());
						args = new XViewUIEventArgs (_xView, XViewUIEventType.MouseUp, _lastMouseUp);
						break;

					case MotionEventActions.Cancel:
						args = new XViewUIEventArgs (_xView, XViewUIEventType.Cancel);
						break;
				}

				// MouseCancel is on MouseDown for Buttons and MouseMove for other widget - for example dragging a scroll
				if (args != null)
				{
					// Handled ends up true only when an XView handler marked the event handled. A
					// handled touch stops the control's own touch processing, so Android then
					// raises no Click for that tap.
					_xView.Notify (args);
				}

				// Tells Android to continue processing touch events (and params not stale)
				touchEvent.Handled = (args != null) && args.Handled;
			}
			catch (Exception ex)
			{
				XLog.Error (ex);
			}
		}

		#endregion

		/// <summary>
		/// Wraps the canvas, clipped to its current clip bounds, in an XGraphics for the XView to
		/// draw with, and disposes it when the XView returns. Failures are logged instead of
		/// propagating out of the draw pass.
		/// </summary>
		protected override void OnDraw (Canvas canvas)
		{
			if (_xView == null)
			{
				return;
			}

			try
			{
				Rectangle clip = Utils.ToNetRectangle (canvas.ClipBounds);

				using (XGraphics g = new XGraphics (new AndroidGraphics (Context, canvas, clip)))
				{
					_xView.OnDraw (g);
				}
			}
			catch (Exception ex)
			{
				XLog.Error (ex);
			}
		}

		/// <summary>
		/// Left empty: children are positioned by OnContentRectChanged when ViewRect changes, not
		/// by Android's layout pass.
		/// </summary>
		protected override void OnLayout (bool changed, int l, int t, int r, int b)
		{
		}

		/// <summary>
		/// Applies an enabled state down the view tree. Disabling always propagates to every
		/// descendant. Enabling an AndroidBaseView instead uses that view's own XView.Enabled, and
		/// the result is what its children receive. For example, enabling a tree whose middle
		/// AndroidBaseView has XView.Enabled false leaves that view and everything below it
		/// disabled.
		/// </summary>
		public static void SetViewAndChildrenEnabled (View view, bool enabled)
		{
			// Value can only be restored to that is enabled from xvalue
			// NOTE: This ignores parent enabled property
			if (enabled && view is AndroidBaseView)
			{
				try
				{
					enabled = ((AndroidBaseView)view).XView.Enabled;
				}
				catch (Exception ex)
				{
					XLog.Error (ex);
				}
			}

			view.Enabled = enabled;

			if (view is ViewGroup)
			{
				ViewGroup group = (ViewGroup)view;
				for (int i = 0; i < group.ChildCount; i++)
				{
					SetViewAndChildrenEnabled (group.GetChildAt (i), enabled);
				}
			}
		}

		protected void HideSoftKeyboard (View view)
		{
			var inputMethodManager = Context.GetSystemService (Context.InputMethodService) as InputMethodManager;

			if (!XLog.AssertNotNull (inputMethodManager, "InputMethodManager"))
			{
				inputMethodManager.HideSoftInputFromWindow (view.WindowToken, 0);
			}
		}

		/// <summary>
		/// The size goes straight from XFont.Size into TextView.TextSize, which takes scaled
		/// pixels. Bold is requested as a style only when the native typeface is not already bold.
		/// Otherwise the style is Normal, and any synthesized bold left on the paint by an earlier
		/// bold font is switched off.
		/// </summary>
		public static void SetTextViewFontProperties (TextView textView, XFont xfont)
		{
			var typeface = xfont.ToNativeTypeface ();
			var fontSize = xfont.Size;

			textView.TextSize = fontSize;

			if (xfont.Bold && !typeface.IsBold)
			{
				textView.SetTypeface (typeface, TypefaceStyle.Bold);
			} 
			else
			{
				textView.SetTypeface (typeface, TypefaceStyle.Normal);
				textView.Paint.FakeBoldText = false;
			}
		}

		/// <summary>
		/// Builds gravity by OR-ing in one flag for each alignment test that holds. For example, an
		/// alignment for which only IsTop and IsLeft are true gives Top | Left; if no test holds
		/// the result is 0.
		/// </summary>
		public static Android.Views.GravityFlags GravityFromAlignment (XContentAlignment align)
		{
			GravityFlags gravity = 0;

			if (align.IsTop ())
			{
				gravity |= GravityFlags.Top;
			}
			if (align.IsVerticalMiddle ())
			{
				gravity |= GravityFlags.CenterVertical;
			}
			if (align.IsBottom ())
			{
				gravity |= GravityFlags.Bottom;
			}
			if (align.IsLeft ())
			{
				gravity |= GravityFlags.Left;
			}
			if (align.IsHorizontalMiddle ())
			{
				gravity |= GravityFlags.CenterHorizontal;
			}
			if (align.IsRight ())
			{
				gravity |= GravityFlags.Right;
			}

			return gravity;
		}
	}
}
