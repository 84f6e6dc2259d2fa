// Stand-in for the Android platform (Xamarin.Android API): Button, CompoundButton, CheckBox and
// RadioButton (a click toggles and raises CheckedChange).
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;

namespace Android.Widget
{
	public class Button : TextView
	{
		public Button (Context context) : base (context)
		{
			float density = context.Resources.DisplayMetrics.Density;
			Clickable = true;
			Focusable = true;
			Gravity = GravityFlags.Center;
			SetAllCaps (true);
			SetPadding ((int)(16 * density + 0.5f), (int)(10 * density + 0.5f), (int)(16 * density + 0.5f), (int)(10 * density + 0.5f));
			SetMinimumWidth ((int)(88 * density + 0.5f));
			SetMinimumHeight ((int)(48 * density + 0.5f));
			// A fixed grey fill in this stub; on Android a button's background comes from the
			// theme's button style.
			Background = new ColorDrawable (new Color (0xD6, 0xD7, 0xD7));
		}
	}

	public abstract class CompoundButton : Button
	{
		public class CheckedChangeEventArgs : EventArgs
		{
			public CheckedChangeEventArgs (bool isChecked)
			{
				IsChecked = isChecked;
			}

			public bool IsChecked { get; private set; }
		}

		bool _checked;

		protected CompoundButton (Context context) : base (context)
		{
			Background = null;
			Gravity = GravityFlags.CenterVertical | GravityFlags.Start;
			SetAllCaps (false);
			SetPadding (0, 0, 0, 0);
			SetMinimumWidth (0);
			SetMinimumHeight (ButtonSize);
		}

		/// <summary>Side of the check mark drawn at the left, 32 dp.</summary>
		protected int ButtonSize { get { return (int)(32 * Context.Resources.DisplayMetrics.Density + 0.5f); } }

		public event EventHandler<CheckedChangeEventArgs> CheckedChange;

		public virtual bool Checked {
			get { return _checked; }
			set {
				if (_checked == value)
					return;
				_checked = value;
				Invalidate ();
				var handler = CheckedChange;
				if (handler != null)
					handler (this, new CheckedChangeEventArgs (value));
			}
		}

		public virtual void Toggle ()
		{
			Checked = !_checked;
		}

		/// <summary>As on Android: toggles, then runs the click listeners.</summary>
		public override bool PerformClick ()
		{
			Toggle ();
			return base.PerformClick ();
		}

		public override int CompoundPaddingLeft { get { return PaddingLeft + ButtonSize; } }

		protected abstract void DrawButton (Canvas canvas, RectF box, Paint paint);

		/// <summary>
		/// Strokes a square or a circle in the text color, ButtonSize wide and centred vertically,
		/// where Android draws the theme's button drawable instead.
		/// </summary>
		protected override void OnDraw (Canvas canvas)
		{
			int size = ButtonSize;
			float inset = size / 6f;
			float top = (Height - size) / 2f;
			var box = new RectF (PaddingLeft + inset, top + inset, PaddingLeft + size - inset, top + size - inset);
			var paint = new Paint (PaintFlags.AntiAlias) { Color = new Color (CurrentTextColor), StrokeWidth = Math.Max (1, size / 16) };
			paint.SetStyle (Android.Graphics.Paint.Style.Stroke);
			DrawButton (canvas, box, paint);
			base.OnDraw (canvas);
		}
	}

	public class CheckBox : CompoundButton
	{
		public CheckBox (Context context) : base (context)
		{
		}

		protected override void DrawButton (Canvas canvas, RectF box, Paint paint)
		{
			canvas.DrawRect (box, paint);
			if (Checked) {
				canvas.DrawLine (box.Left + box.Width () * 0.2f, box.CenterY (), box.Left + box.Width () * 0.45f, box.Bottom - box.Height () * 0.2f, paint);
				canvas.DrawLine (box.Left + box.Width () * 0.45f, box.Bottom - box.Height () * 0.2f, box.Right - box.Width () * 0.15f, box.Top + box.Height () * 0.2f, paint);
			}
		}
	}

	public class RadioButton : CompoundButton
	{
		public RadioButton (Context context) : base (context)
		{
		}

		/// <summary>As on Android, a click checks a radio button but never unchecks it.</summary>
		public override void Toggle ()
		{
			if (!Checked)
				base.Toggle ();
		}

		protected override void DrawButton (Canvas canvas, RectF box, Paint paint)
		{
			canvas.DrawCircle (box.CenterX (), box.CenterY (), box.Width () / 2, paint);
			if (Checked) {
				var fill = new Paint (paint);
				fill.SetStyle (Android.Graphics.Paint.Style.Fill);
				canvas.DrawCircle (box.CenterX (), box.CenterY (), box.Width () / 4, fill);
			}
		}
	}
}
