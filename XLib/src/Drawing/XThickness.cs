/*
 * An immutable set of four integer edge widths (left, top, right, bottom) used to shrink
 * rectangles, with scaling and value equality.
 */
using System;
using System.Drawing;

namespace XLib.Drawing
{
	public struct XThickness
	{
		private static XThickness _empty;

		public int Left { get; private set; }
		public int Top { get; private set; }
		public int Right { get; private set; }
		public int Bottom { get; private set; }

		public XThickness (XThickness other)
		{
			Left = other.Left;
			Top = other.Top;
			Right = other.Right;
			Bottom = other.Bottom;
		}

		public XThickness (int all)
		{
			Left = all;
			Top = all;
			Right = all;
			Bottom = all;
		}

		public XThickness (int leftRight, int topBottom)
		{
			Left = leftRight;
			Right = leftRight;
			Top = topBottom;
			Bottom = topBottom;
		}

		public XThickness (int left, int top, int right, int bottom)
		{
			Left = left;
			Top = top;
			Right = right;
			Bottom = bottom;
		}

		/// <summary>
		/// Returns -1 when the edges differ, so callers can tell uniform from mixed thickness.
		/// </summary>
		public int All => (Left == Top && Left == Right && Left == Bottom) ? Left : -1;
		public int Horizontal => Left + Right;
		public int Vertical => Top + Bottom;

		/// <summary>
		/// The default struct, with all four edges zero.
		/// </summary>
		public static XThickness Empty => _empty;

		/// <summary>
		/// Returns a copy for 1 and zeros for 0. Any other factor rounds each edge up, so 3 scaled
		/// by 1.5 gives 5.
		/// </summary>
		public XThickness Scaled (float scaleThickness)
		{
			if (scaleThickness == 1.0f) {
				return new XThickness (this);
			}
			else if (scaleThickness == 0.0f) {
				return new XThickness (0);
			}
			return new XThickness (
				(int)Math.Ceiling (Left * scaleThickness),
				(int)Math.Ceiling (Top * scaleThickness),
				(int)Math.Ceiling (Right * scaleThickness),
				(int)Math.Ceiling (Bottom * scaleThickness));
		}

		/// <summary>
		/// Shrinks the rectangle inward by each edge. The result can have negative size if the
		/// edges exceed the area.
		/// </summary>
		public Rectangle DeflateRect (Rectangle outerArea)
		{
			return new Rectangle (
				outerArea.Left + Left,
				outerArea.Top + Top,
				outerArea.Width - Left - Right,
				outerArea.Height - Top - Bottom);
		}

		public static bool operator == (XThickness t1, XThickness t2)
		{
			return (t1.Left == t2.Left && t1.Top == t2.Top && t1.Right == t2.Right && t1.Bottom == t2.Bottom);
		}

		public static bool operator != (XThickness t1, XThickness t2)
		{
			return !(t1 == t2);
		}

		public override bool Equals (object obj)
		{
			if (!(obj is XThickness other))
				return false;
			return (Left == other.Left && Top == other.Top && Right == other.Right && Bottom == other.Bottom);
		}

		public override int GetHashCode ()
		{
			// + binds tighter than ^, so this is (Left + Top) ^ (Right + Bottom).
			return Left + Top ^ Right + Bottom;
		}

		public override string ToString ()
		{
			return "{" + string.Format ("{0},{1},{2},{3}", Left, Top, Right, Bottom) + "}";
		}
	}
}
