// Stand-in for the Android platform (Xamarin.Android API): Rect, RectF, Point and PointF.
using System;

namespace Android.Graphics
{
	public class Rect : Java.Lang.Object
	{
		public int Left;
		public int Top;
		public int Right;
		public int Bottom;

		public Rect ()
		{
		}

		public Rect (int left, int top, int right, int bottom)
		{
			Set (left, top, right, bottom);
		}

		public Rect (Rect r) : this (r.Left, r.Top, r.Right, r.Bottom)
		{
		}

		public void Set (int left, int top, int right, int bottom)
		{
			Left = left;
			Top = top;
			Right = right;
			Bottom = bottom;
		}

		public override bool Equals (object obj)
		{
			var r = obj as Rect;
			return r != null && r.Left == Left && r.Top == Top && r.Right == Right && r.Bottom == Bottom;
		}

		/// <summary>
		/// Hash values differ from Android's, which folds the sides as 31 * result + side; equal
		/// rectangles still hash alike, so only code that relies on the exact number sees the
		/// difference.
		/// </summary>
		public override int GetHashCode () { return Left ^ (Top << 8) ^ (Right << 16) ^ (Bottom << 24); }

		public override string ToString ()
		{
			return string.Format ("Rect({0}, {1} - {2}, {3})", Left, Top, Right, Bottom);
		}
	}

	public class RectF : Java.Lang.Object
	{
		public float Left;
		public float Top;
		public float Right;
		public float Bottom;

		public RectF ()
		{
		}

		public RectF (float left, float top, float right, float bottom)
		{
			Set (left, top, right, bottom);
		}

		public RectF (Rect r) : this (r.Left, r.Top, r.Right, r.Bottom)
		{
		}

		public RectF (RectF r) : this (r.Left, r.Top, r.Right, r.Bottom)
		{
		}

		public float Width () { return Right - Left; }
		public float Height () { return Bottom - Top; }
		public float CenterX () { return (Left + Right) * 0.5f; }
		public float CenterY () { return (Top + Bottom) * 0.5f; }
		public bool IsEmpty { get { return Left >= Right || Top >= Bottom; } }

		public void Set (float left, float top, float right, float bottom)
		{
			Left = left;
			Top = top;
			Right = right;
			Bottom = bottom;
		}

		public void Inset (float dx, float dy)
		{
			Left += dx;
			Right -= dx;
			Top += dy;
			Bottom -= dy;
		}

		public void Union (float x, float y)
		{
			Left = Math.Min (Left, x);
			Top = Math.Min (Top, y);
			Right = Math.Max (Right, x);
			Bottom = Math.Max (Bottom, y);
		}

		public override bool Equals (object obj)
		{
			var r = obj as RectF;
			return r != null && r.Left == Left && r.Top == Top && r.Right == Right && r.Bottom == Bottom;
		}

		public override int GetHashCode () { return Left.GetHashCode () ^ Top.GetHashCode () ^ Right.GetHashCode () ^ Bottom.GetHashCode (); }

		public override string ToString ()
		{
			return string.Format ("RectF({0}, {1}, {2}, {3})", Left, Top, Right, Bottom);
		}
	}

	public class PointF : Java.Lang.Object
	{
		public float X;
		public float Y;

		public PointF () { }
		public PointF (float x, float y) { X = x; Y = y; }
	}
}
