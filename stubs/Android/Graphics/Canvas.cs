// Stand-in for the Android platform (Xamarin.Android API): a Canvas that records what is drawn
// on it, each with a copy of its paint and the transform and clip in force.
using System;
using System.Collections.Generic;

namespace Android.Graphics
{
	public enum CanvasOperationKind
	{
		Line, Rect, RoundRect, Oval, Circle, Arc, Path, Text, Bitmap
	}

	/// <summary>Stand-in record of one drawing call. Coordinates are as passed; Absolute* are mapped through the transform.</summary>
	public sealed class CanvasOperation
	{
		public CanvasOperationKind Kind { get; internal set; }
		public Paint Paint { get; internal set; }
		/// <summary>The rect, oval, arc oval, line end points (Left,Top)-(Right,Bottom), text origin (Left,Top) or bitmap destination.</summary>
		public RectF Rect { get; internal set; }
		public RectF AbsoluteRect { get; internal set; }
		public float StartAngle { get; internal set; }
		public float SweepAngle { get; internal set; }
		public bool UseCenter { get; internal set; }
		public float RadiusX { get; internal set; }
		public float RadiusY { get; internal set; }
		public string Text { get; internal set; }
		public Path Path { get; internal set; }
		public Bitmap Bitmap { get; internal set; }
		public Rect BitmapSource { get; internal set; }
		public float TranslateX { get; internal set; }
		public float TranslateY { get; internal set; }
		public float ScaleX { get; internal set; }
		public float ScaleY { get; internal set; }
		/// <summary>The clip in force, in the canvas's own (untransformed) coordinates.</summary>
		public RectF AbsoluteClip { get; internal set; }

		public override string ToString ()
		{
			return Kind + " " + (Text != null ? "\"" + Text + "\" " : "") + AbsoluteRect;
		}
	}

	public class Canvas : Java.Lang.Object
	{
		struct State
		{
			public float Tx, Ty, Sx, Sy;
			public RectF Clip;
		}

		readonly Stack<State> _saved = new Stack<State> ();
		State _state;
		Bitmap _bitmap;
		int _width;
		int _height;
		List<CanvasOperation> _operations = new List<CanvasOperation> ();

		public Canvas () : this (0, 0)
		{
		}

		/// <summary>
		/// Any bitmap is accepted, even an immutable one Android would refuse, and drawing only
		/// adds to the bitmap's record, so its pixels never change.
		/// </summary>
		public Canvas (Bitmap bitmap) : this (bitmap.Width, bitmap.Height)
		{
			_bitmap = bitmap;
			_operations = bitmap.Operations;
		}

		/// <summary>A recording canvas of the given size (used by the host driver).</summary>
		internal Canvas (int width, int height)
		{
			_width = width;
			_height = height;
			_state = new State { Sx = 1, Sy = 1, Clip = new RectF (0, 0, width, height) };
		}

		/// <summary>Stand-in record of everything drawn, in order.</summary>
		public IList<CanvasOperation> Operations { get { return _operations; } }

		public int Save ()
		{
			_saved.Push (new State { Tx = _state.Tx, Ty = _state.Ty, Sx = _state.Sx, Sy = _state.Sy, Clip = new RectF (_state.Clip) });
			return _saved.Count;
		}

		public void Restore ()
		{
			if (_saved.Count == 0)
				throw new Java.Lang.IllegalStateException ("Underflow in restore - more restores than saves");
			_state = _saved.Pop ();
		}

		public void RestoreToCount (int saveCount)
		{
			// A count below 1 empties the stack here, where Android throws
			// IllegalArgumentException.
			while (_saved.Count >= saveCount && _saved.Count > 0)
				Restore ();
		}

		public void Translate (float dx, float dy)
		{
			_state.Tx += dx * _state.Sx;
			_state.Ty += dy * _state.Sy;
		}

		RectF Map (float left, float top, float right, float bottom)
		{
			return new RectF (_state.Tx + left * _state.Sx, _state.Ty + top * _state.Sy,
				_state.Tx + right * _state.Sx, _state.Ty + bottom * _state.Sy);
		}

		public bool ClipRect (float left, float top, float right, float bottom)
		{
			var r = Map (left, top, right, bottom);
			var c = _state.Clip;
			c.Set (Math.Max (c.Left, r.Left), Math.Max (c.Top, r.Top), Math.Min (c.Right, r.Right), Math.Min (c.Bottom, r.Bottom));
			if (c.Right < c.Left)
				c.Right = c.Left;
			if (c.Bottom < c.Top)
				c.Bottom = c.Top;
			return !c.IsEmpty;
		}

		public bool ClipRect (int left, int top, int right, int bottom) { return ClipRect ((float)left, top, right, bottom); }

		/// <summary>The clip in the current (transformed) coordinates, rounded outwards.</summary>
		public Rect ClipBounds {
			get {
				var c = _state.Clip;
				float l = (c.Left - _state.Tx) / _state.Sx, t = (c.Top - _state.Ty) / _state.Sy;
				float r = (c.Right - _state.Tx) / _state.Sx, b = (c.Bottom - _state.Ty) / _state.Sy;
				return new Rect ((int)Math.Floor (l), (int)Math.Floor (t), (int)Math.Ceiling (r), (int)Math.Ceiling (b));
			}
		}

		CanvasOperation Record (CanvasOperationKind kind, Paint paint, float l, float t, float r, float b)
		{
			var op = new CanvasOperation {
				Kind = kind,
				Paint = paint != null ? new Paint (paint) : null,
				Rect = new RectF (l, t, r, b),
				AbsoluteRect = Map (l, t, r, b),
				TranslateX = _state.Tx,
				TranslateY = _state.Ty,
				ScaleX = _state.Sx,
				ScaleY = _state.Sy,
				AbsoluteClip = new RectF (_state.Clip)
			};
			_operations.Add (op);
			return op;
		}

		public void DrawLine (float startX, float startY, float stopX, float stopY, Paint paint)
		{
			Record (CanvasOperationKind.Line, paint, startX, startY, stopX, stopY);
		}

		public void DrawRect (float left, float top, float right, float bottom, Paint paint)
		{
			Record (CanvasOperationKind.Rect, paint, left, top, right, bottom);
		}

		public void DrawRect (Rect r, Paint paint) { DrawRect (r.Left, r.Top, r.Right, r.Bottom, paint); }
		public void DrawRect (RectF r, Paint paint) { DrawRect (r.Left, r.Top, r.Right, r.Bottom, paint); }

		public void DrawRoundRect (RectF rect, float rx, float ry, Paint paint)
		{
			var op = Record (CanvasOperationKind.RoundRect, paint, rect.Left, rect.Top, rect.Right, rect.Bottom);
			op.RadiusX = rx;
			op.RadiusY = ry;
		}

		public void DrawOval (RectF oval, Paint paint)
		{
			Record (CanvasOperationKind.Oval, paint, oval.Left, oval.Top, oval.Right, oval.Bottom);
		}

		public void DrawCircle (float cx, float cy, float radius, Paint paint)
		{
			var op = Record (CanvasOperationKind.Circle, paint, cx - radius, cy - radius, cx + radius, cy + radius);
			op.RadiusX = op.RadiusY = radius;
		}

		public void DrawArc (RectF oval, float startAngle, float sweepAngle, bool useCenter, Paint paint)
		{
			var op = Record (CanvasOperationKind.Arc, paint, oval.Left, oval.Top, oval.Right, oval.Bottom);
			op.StartAngle = startAngle;
			op.SweepAngle = sweepAngle;
			op.UseCenter = useCenter;
		}

		public void DrawPath (Path path, Paint paint)
		{
			var bounds = new RectF ();
			path.ComputeBounds (bounds, true);
			Record (CanvasOperationKind.Path, paint, bounds.Left, bounds.Top, bounds.Right, bounds.Bottom).Path = new Path (path);
		}

		/// <summary>Records the text with its origin (x, baseline y) in Rect.Left/Top and its extent from the font model.</summary>
		public void DrawText (string text, float x, float y, Paint paint)
		{
			float width = paint.MeasureText (text);
			if (paint.TextAlign == Paint.Align.Center)
				x -= width / 2;
			else if (paint.TextAlign == Paint.Align.Right)
				x -= width;
			var op = Record (CanvasOperationKind.Text, paint, x, y + paint.Ascent (), x + width, y + paint.Descent ());
			op.Text = text;
		}

		public void DrawBitmap (Bitmap bitmap, Rect src, RectF dst, Paint paint)
		{
			var op = Record (CanvasOperationKind.Bitmap, paint, dst.Left, dst.Top, dst.Right, dst.Bottom);
			op.Bitmap = bitmap;
			op.BitmapSource = src != null ? new Rect (src) : new Rect (0, 0, bitmap.Width, bitmap.Height);
		}

		public void DrawBitmap (Bitmap bitmap, Rect src, Rect dst, Paint paint)
		{
			DrawBitmap (bitmap, src, new RectF (dst), paint);
		}
	}
}
