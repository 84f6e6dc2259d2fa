// Stand-in for the Android platform (Xamarin.Android API): Drawable, ColorDrawable and GradientDrawable.
namespace Android.Graphics.Drawables
{
	public abstract class Drawable : Java.Lang.Object
	{
		Rect _bounds = new Rect ();

		public Rect Bounds {
			get { return _bounds; }
			set { _bounds = new Rect (value); }
		}

		public void SetBounds (int left, int top, int right, int bottom)
		{
			_bounds = new Rect (left, top, right, bottom);
		}

		public virtual int IntrinsicWidth { get { return -1; } }
		public virtual int IntrinsicHeight { get { return -1; } }
		public virtual int MinimumWidth { get { return System.Math.Max (0, IntrinsicWidth); } }
		public virtual int MinimumHeight { get { return System.Math.Max (0, IntrinsicHeight); } }

		public abstract void Draw (Canvas canvas);
	}

	public class ColorDrawable : Drawable
	{
		public ColorDrawable ()
		{
		}

		public ColorDrawable (Color color)
		{
			Color = color;
		}

		public Color Color { get; set; }

		public override void Draw (Canvas canvas)
		{
			if (Color.A == 0)
				return;
			var paint = new Paint { Color = Color };
			canvas.DrawRect (Bounds, paint);
		}
	}

	public class GradientDrawable : Drawable
	{
		Color? _fillColor;
		int _strokeWidth;
		Color _strokeColor;

		/// <summary>
		/// No setter here, so this stays 0 and Draw never rounds corners; Android's can be set.
		/// </summary>
		public float CornerRadius { get; private set; }

		public void SetColor (int argb) { _fillColor = new Color (argb); }

		public void SetStroke (int width, Color color)
		{
			_strokeWidth = width;
			_strokeColor = color;
		}

		public override void Draw (Canvas canvas)
		{
			var r = new RectF (Bounds);
			if (_fillColor.HasValue) {
				var fill = new Paint { Color = _fillColor.Value };
				if (CornerRadius > 0)
					canvas.DrawRoundRect (r, CornerRadius, CornerRadius, fill);
				else
					canvas.DrawRect (r, fill);
			}
			if (_strokeWidth > 0) {
				var stroke = new Paint { Color = _strokeColor, StrokeWidth = _strokeWidth };
				stroke.SetStyle (Paint.Style.Stroke);
				r.Inset (_strokeWidth / 2f, _strokeWidth / 2f);
				if (CornerRadius > 0)
					canvas.DrawRoundRect (r, CornerRadius, CornerRadius, stroke);
				else
					canvas.DrawRect (r, stroke);
			}
		}
	}
}
