// Stand-in for the Android platform (Xamarin.Android API): a Path that records its figures.
using System;
using System.Collections.Generic;

namespace Android.Graphics
{
	public enum PathSegmentKind
	{
		MoveTo, LineTo, QuadTo, CubicTo, ArcTo, AddCircle, Close
	}

	/// <summary>Stand-in record of one path call with its arguments, offset already applied.</summary>
	public sealed class PathSegment
	{
		public PathSegmentKind Kind { get; internal set; }
		public float [] Values { get; internal set; }

		public override string ToString ()
		{
			return Kind + "(" + string.Join (", ", Values) + ")";
		}
	}

	public class Path : Java.Lang.Object
	{
		/// <summary>
		/// Only Winding is defined here, whereas Android's fill type also has EvenOdd,
		/// InverseWinding and InverseEvenOdd; the stub keeps the fill privately and offers no way
		/// to read or change it.
		/// </summary>
		public sealed class FillType : Java.Lang.Object
		{
			public static readonly FillType Winding = new FillType ();
		}

		readonly List<PathSegment> _segments = new List<PathSegment> ();
		// Points that bound the path (arc outlines sampled each degree, control points included).
		readonly List<PointF> _points = new List<PointF> ();
		float _lastX, _lastY, _startX, _startY;
		bool _hasLast;

		public Path ()
		{
			Fill = FillType.Winding;
		}

		public Path (Path src) : this ()
		{
			Set (src);
		}

		FillType Fill;

		public void Set (Path src)
		{
			Reset ();
			foreach (var s in src._segments)
				_segments.Add (new PathSegment { Kind = s.Kind, Values = (float [])s.Values.Clone () });
			foreach (var p in src._points)
				_points.Add (new PointF (p.X, p.Y));
			_lastX = src._lastX;
			_lastY = src._lastY;
			_startX = src._startX;
			_startY = src._startY;
			_hasLast = src._hasLast;
			Fill = src.Fill;
		}

		public void Reset ()
		{
			_segments.Clear ();
			_points.Clear ();
			_hasLast = false;
			_lastX = _lastY = _startX = _startY = 0;
		}

		void Add (PathSegmentKind kind, params float [] values)
		{
			_segments.Add (new PathSegment { Kind = kind, Values = values });
		}

		void Point (float x, float y)
		{
			_points.Add (new PointF (x, y));
		}

		void EnsureStart ()
		{
			// As on Android, drawing without a MoveTo starts at the last point (0,0 at first).
			if (!_hasLast) {
				Point (_lastX, _lastY);
				_hasLast = true;
			}
		}

		public void MoveTo (float x, float y)
		{
			Add (PathSegmentKind.MoveTo, x, y);
			Point (x, y);
			_lastX = _startX = x;
			_lastY = _startY = y;
			_hasLast = true;
		}

		public void LineTo (float x, float y)
		{
			EnsureStart ();
			Add (PathSegmentKind.LineTo, x, y);
			Point (x, y);
			_lastX = x;
			_lastY = y;
		}

		void ArcPoints (float left, float top, float right, float bottom, float startAngle, float sweepAngle,
			out float startX, out float startY, out float endX, out float endY)
		{
			float cx = (left + right) / 2, cy = (top + bottom) / 2, rx = (right - left) / 2, ry = (bottom - top) / 2;
			int steps = Math.Max (1, (int)Math.Ceiling (Math.Abs (sweepAngle)));
			startX = endX = cx + rx * (float)Math.Cos (startAngle * Math.PI / 180);
			startY = endY = cy + ry * (float)Math.Sin (startAngle * Math.PI / 180);
			for (int i = 0; i <= steps; i++) {
				double a = (startAngle + sweepAngle * i / steps) * Math.PI / 180;
				endX = cx + rx * (float)Math.Cos (a);
				endY = cy + ry * (float)Math.Sin (a);
				Point (endX, endY);
			}
		}

		public void ArcTo (float left, float top, float right, float bottom, float startAngle, float sweepAngle, bool forceMoveTo)
		{
			bool connect = _hasLast && !forceMoveTo;
			Add (PathSegmentKind.ArcTo, left, top, right, bottom, startAngle, sweepAngle, forceMoveTo ? 1 : 0);
			float sx, sy, ex, ey;
			ArcPoints (left, top, right, bottom, startAngle, sweepAngle, out sx, out sy, out ex, out ey);
			if (connect)
				Point (_lastX, _lastY);
			else {
				_startX = sx;
				_startY = sy;
			}
			_lastX = ex;
			_lastY = ey;
			_hasLast = true;
		}

		public void ArcTo (RectF oval, float startAngle, float sweepAngle, bool forceMoveTo)
		{
			ArcTo (oval.Left, oval.Top, oval.Right, oval.Bottom, startAngle, sweepAngle, forceMoveTo);
		}

		public void Offset (float dx, float dy)
		{
			foreach (var s in _segments) {
				var v = s.Values;
				switch (s.Kind) {
				case PathSegmentKind.MoveTo:
				case PathSegmentKind.LineTo:
				case PathSegmentKind.QuadTo:
				case PathSegmentKind.CubicTo:
					for (int i = 0; i + 1 < v.Length; i += 2) {
						v [i] += dx;
						v [i + 1] += dy;
					}
					break;
				case PathSegmentKind.AddCircle:
					v [0] += dx;
					v [1] += dy;
					break;
				case PathSegmentKind.Close:
					break;
				default:	// arcs, rects and ovals start with left, top, right, bottom
					v [0] += dx;
					v [1] += dy;
					v [2] += dx;
					v [3] += dy;
					break;
				}
			}
			foreach (var p in _points) {
				p.X += dx;
				p.Y += dy;
			}
			_lastX += dx;
			_lastY += dy;
			_startX += dx;
			_startY += dy;
		}

		/// <summary>
		/// The exact flag is ignored, as on current Android, and an empty path gives 0,0,0,0 as
		/// there. Arcs, however, count only by the points sampled along their outline, while
		/// Android bounds the control points of the curves an arc is turned into, so for a partial
		/// arc Android's bounds can be larger than the stub's.
		/// </summary>
		public void ComputeBounds (RectF bounds, bool exact)
		{
			if (_points.Count == 0) {
				bounds.Set (0, 0, 0, 0);
				return;
			}
			bounds.Set (_points [0].X, _points [0].Y, _points [0].X, _points [0].Y);
			foreach (var p in _points)
				bounds.Union (p.X, p.Y);
		}
	}
}
