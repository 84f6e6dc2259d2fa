using System;

using Android.Graphics;

using XLib.Drawing;

namespace XLibAndroid.Drawing
{
	/// <summary>
	/// An XGraphicsPath over an Android Path; every point added also widens the XGraphicsPath
	/// bounds.
	/// </summary>
	public class AndroidGraphicsPath : XGraphicsPath
	{
		Path _path = new Path ();
		bool _empty = true;

		public Path NativePath
		{
			get { return _path; }
		}

		public override void Reset ()
		{
			_path.Reset ();
			_empty = true;
			BoundsReset ();
		}

		public override void Offset (float offsetX, float offsetY)
		{
			_path.Offset (offsetX, offsetY);
			BoundsLeft += offsetX;
			BoundsRight += offsetX;
			BoundsTop += offsetY;
			BoundsBottom += offsetY;
		}

		public override void MoveTo (float x, float y)
		{
			_path.MoveTo (x, y);
			_empty = false;
			BoundsInclude (x, y);
		}

		public override void LineTo (float x, float y)
		{
			_path.LineTo (x, y);
			_empty = false;
			BoundsInclude (x, y);
		}

		/// <summary>
		/// Angles in degrees, clockwise from the x axis. The arc joins the current figure with a
		/// line from its last point, as in GDI+.
		/// </summary>
		public override void ArcTo (float left, float top, float width, float height, float startAngle, float sweepAngle)
		{
			_path.ArcTo (new RectF (left, top, left + width, top + height), startAngle, sweepAngle, _empty);
			_empty = false;

			// The arc's ends and every quadrant point that it passes bound it.
			float cx = left + width / 2, cy = top + height / 2;
			IncludeArcPoint (cx, cy, width / 2, height / 2, startAngle);
			IncludeArcPoint (cx, cy, width / 2, height / 2, startAngle + sweepAngle);
			float from = Math.Min (startAngle, startAngle + sweepAngle);
			float to = Math.Max (startAngle, startAngle + sweepAngle);
			for (float a = (float)Math.Ceiling (from / 90) * 90; a <= to; a += 90)
			{
				IncludeArcPoint (cx, cy, width / 2, height / 2, a);
			}
		}

		void IncludeArcPoint (float cx, float cy, float rx, float ry, float angle)
		{
			double rad = angle * Math.PI / 180;
			BoundsInclude (cx + (float)(rx * Math.Cos (rad)), cy + (float)(ry * Math.Sin (rad)));
		}

		/// <summary>
		/// The line starts a figure on an empty path and otherwise joins the current one.
		/// </summary>
		public override void AddLine (float x1, float y1, float x2, float y2)
		{
			if (_empty)
			{
				MoveTo (x1, y1);
			}
			else
			{
				LineTo (x1, y1);
			}
			LineTo (x2, y2);
		}
	}
}
