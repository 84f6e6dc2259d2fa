/*
 * Abstract graphics path, plus a set of small icons drawn with such paths. XGraphicsPath declares
 * the building steps that platform subclasses implement, and gives them a bounding box that grows
 * as points are added. XIconDrawMethods draws media and expand/collapse icons. Each icon fits a
 * square taken from the available rectangle and uses the parent view's text colour. The path-based
 * icons keep one lazily created path per icon in a static field. Each call resets and rebuilds
 * that path before filling or stroking it, so a path never holds an earlier call's points.
 */
using System;
using System.Drawing;
using System.IO;
using XLib.Native.Views;
using XLib.Views;

namespace XLib.Drawing
{

    public abstract class XGraphicsPath
	{
		/// <summary>
		/// Starts as Rectangle.Empty.
		/// </summary>
		public Rectangle ClipRect = Rectangle.Empty;

		/// <summary>
		/// Starts with empty bounds, so the first point added sets all four edges.
		/// </summary>
		public XGraphicsPath()
		{
			BoundsReset();
		}

		#region LayoutBounds

		/// <summary>
		/// True until the first point is added; while true the four Bounds values hold no
		/// meaningful box.
		/// </summary>
		bool _emptyBounds = true;

		/// <summary>
		/// Gets the left X coordinate of the layout bounds
		/// </summary>
		public float BoundsLeft { get; protected set; }

		/// <summary>
		/// Gets the top Y coordinate of the layout bounds
		/// </summary>
		public float BoundsTop { get; protected set; }

		/// <summary>
		/// Gets the right X coordinate of the layout bounds
		/// </summary>
		public float BoundsRight { get; protected set; }

		/// <summary>
		/// Gets the bottom Y coordinate of the layout bounds
		/// </summary>
		public float BoundsBottom { get; protected set; }

		/// <summary>
		/// Resets the layout bounds.
		/// </summary>
		protected void BoundsReset()
		{
			// Only clears the flag; the old edge values stay until the next BoundsInclude
			// overwrites them.
			_emptyBounds = true;
		}

		/// <summary>
		/// Update the layout bounds after each path drawing instruction
		/// is added.
		/// </summary>
		/// <param name="x">x coordinate of drawing point</param>
		/// <param name="y">y coordinate of drawing point</param>
		protected void BoundsInclude(float x, float y)
		{
			// The first point becomes a zero-size box at (x, y).
			if (_emptyBounds)
			{
				BoundsLeft = x;
				BoundsRight = x;
				BoundsTop = y;
				BoundsBottom = y;
				_emptyBounds = false;
				return;
			}
			// else-if is enough here: left ≤ right always holds after the first point, so a value
			// cannot lie both left of the box and right of it.
			if (x < this.BoundsLeft)
			{
				this.BoundsLeft = x;
			}
			else if (x > this.BoundsRight)
			{
				this.BoundsRight = x;
			}
			if (y < this.BoundsTop)
			{
				this.BoundsTop = y;
			}
			else if (y > this.BoundsBottom)
			{
				this.BoundsBottom = y;
			}
		}

		#endregion

		#region Path Construction
		public abstract void Reset();
		public abstract void Offset(float offsetX, float offsetY);
		public abstract void MoveTo(float x, float y);
		public abstract void LineTo(float x, float y);
		public abstract void ArcTo(float left, float top, float width, float height, float startAngle, float sweepAngle);
		public abstract void AddLine(float x1, float y1, float x2, float y2);
		#endregion
	}

	public static class XIconDrawMethods
	{
		/// <summary>
		/// One cached path per icon, created by XPlatform.NewGraphicsPath on first use and reset on
		/// each later call.
		/// </summary>
		static XGraphicsPath _pathStart = null;
		static XGraphicsPath _pathPrev = null;
		static XGraphicsPath _pathNext = null;
		static XGraphicsPath _pathLeftArrow = null;
		static XGraphicsPath _pathFolderClosed = null;
		static XGraphicsPath _pathFolderOpen = null;
		static XGraphicsPath _pathAndroidExpand = null;
		static XGraphicsPath _pathAndroidCollapse = null;

		static XPen _tempPen = new XPen();

		/// <summary>
		/// Filled triangle pointing right. For a 48×48 area SquareRect gives 36×36 and stroke 6.
		/// The triangle is then shifted 6 right and 3 down.
		/// </summary>
		public static void DrawIconStart(XView parentView, XGraphics graphics, Rectangle availableRect)
		{
			Color drawColor = TextColor(parentView);
			Rectangle r = SquareRect(availableRect);
			int stroke = r.Width / 6;
			r.Offset(stroke, stroke / 2);
			if (_pathStart == null)
			{
				_pathStart = XPlatform.NewGraphicsPath();
			}
			// Reset must come first because the cached path still holds the previous call's
			// figure.
			_pathStart.Reset();
			_pathStart.MoveTo(r.Left, r.Top);
			_pathStart.LineTo(r.Right, (r.Top + r.Bottom) / 2);
			_pathStart.LineTo(r.Left, r.Bottom);
			_pathStart.LineTo(r.Left, r.Top);
			graphics.FillPath(drawColor, _pathStart);
		}

		/// <summary>
		/// Two bars, each a third of the square's width, on its left and right edges, leaving a
		/// third as the gap. Both are shifted down by a sixth of the width.
		/// </summary>
		public static void DrawIconPause(XView parentView, XGraphics graphics, Rectangle availableRect)
		{
			Color drawColor = TextColor(parentView);
			Rectangle r = SquareRect(availableRect);
			int stroke = r.Width / 6;
			r.Offset(0, stroke);
			int width = r.Width / 3;
			int height = r.Height;
			graphics.FillRectangle(drawColor, new Rectangle(r.Left, r.Top, width, height));
			graphics.FillRectangle(drawColor, new Rectangle(r.Right - width, r.Top, width, height));
		}

		/// <summary>
		/// Two overlapping left-pointing triangles. subR is the square shrunk by stroke on every
		/// side, then moved 2·stroke left and stroke/2 down.
		/// </summary>
		public static void DrawIconPrev(XView parentView, XGraphics graphics, Rectangle availableRect)
		{
			Color drawColor = TextColor(parentView);
			Rectangle r = SquareRect(availableRect);
			Rectangle subR = r;
			int stroke = r.Height / 6;
			subR.Inflate(-stroke, -stroke);
			subR.Offset(-stroke * 2, stroke / 2);
			int centerY = (subR.Top + subR.Bottom) / 2;
			if (_pathPrev == null)
			{
				_pathPrev = XPlatform.NewGraphicsPath();
			}
			_pathPrev.Reset();
			_pathPrev.MoveTo(subR.Right, subR.Top);
			_pathPrev.LineTo(subR.Right, subR.Bottom);
			_pathPrev.LineTo(subR.Left, centerY);
			_pathPrev.LineTo(subR.Right, subR.Top);
			graphics.FillPath(drawColor, _pathPrev);
			// Moves the already filled triangle right by subR.Width − stroke to draw the second
			// copy. This leaves the cached path offset until the next call's Reset.
			_pathPrev.Offset(subR.Width - stroke, 0);
			graphics.FillPath(drawColor, _pathPrev);
		}

		/// <summary>
		/// Mirror of DrawIconPrev: two right-pointing triangles, with a left shift of 1.5·stroke
		/// instead of 2·stroke.
		/// </summary>
		public static void DrawIconNext(XView parentView, XGraphics graphics, Rectangle availableRect)
		{
			Color drawColor = TextColor(parentView);
			Rectangle r = SquareRect(availableRect);
			Rectangle subR = r;
			int stroke = r.Height / 6;
			subR.Inflate(-stroke, -stroke);
			subR.Offset(-stroke * 3 / 2, stroke / 2);
			int centerY = (subR.Top + subR.Bottom) / 2;
			if (_pathNext == null)
			{
				_pathNext = XPlatform.NewGraphicsPath();
			}
			_pathNext.Reset();
			_pathNext.MoveTo(subR.Left, subR.Top);
			_pathNext.LineTo(subR.Right, centerY);
			_pathNext.LineTo(subR.Left, subR.Bottom);
			_pathNext.LineTo(subR.Left, subR.Top);
			graphics.FillPath(drawColor, _pathNext);
			_pathNext.Offset(subR.Width - stroke, 0);
			graphics.FillPath(drawColor, _pathNext);
		}

		/// <summary>
		/// Filled square inset by a seventh of its height, e.g. 36 → inset 5 → 26×26.
		/// </summary>
		public static void DrawIconReset(XView parentView, XGraphics graphics, Rectangle availableRect)
		{
			Color drawColor = TextColor(parentView);
			Rectangle r = SquareRect(availableRect);
			int inset = r.Height / 7;
			r.Inflate(-inset, -inset);
			int width = r.Width;
			int height = r.Height;
			graphics.FillRectangle(drawColor, new Rectangle(r.Left, r.Top, width, height));
		}

		/// <summary>
		/// Open downward chevron stroked with a flat-capped pen. Its arms start a third of the way
		/// down the square and meet a third up from the bottom at the centre.
		/// </summary>
		public static void DrawIconAndroidExpand(XView parentView, XGraphics graphics, Rectangle availableRect)
		{
			Color drawColor = TextColor(parentView);

			Rectangle r = SquareRect(availableRect);
			int inset = r.Width / 8;
			r.Inflate(-inset, -inset);
			if (_pathAndroidExpand == null)
			{
				_pathAndroidExpand = XPlatform.NewGraphicsPath();
			}
			int centerX = (r.Left + r.Right) / 2;
			int top = r.Top + r.Height / 3;
			int bottom = r.Bottom - r.Height / 3;
			_pathAndroidExpand.Reset();
			_pathAndroidExpand.MoveTo(r.Left, top);
			_pathAndroidExpand.LineTo(centerX, bottom);
			_pathAndroidExpand.LineTo(r.Right, top);
			// Line width is 2 device-independent units, truncated to whole pixels: scaling 1.5
			// gives 3, 2.75 gives 5.
			int lw = (int)(2 * XPlatform.NativeViews.DevicePixelScaling);
			graphics.DrawPath(new XPen(drawColor, lw, XLineCap.Flat), _pathAndroidExpand);
		}

		/// <summary>
		/// Same geometry as DrawIconAndroidExpand with top and bottom swapped, giving an upward
		/// chevron.
		/// </summary>
		public static void DrawIconAndroidCollapse(XView parentView, XGraphics graphics, Rectangle availableRect)
		{
			Color drawColor = TextColor(parentView);

			Rectangle r = SquareRect(availableRect);
			int inset = r.Width / 8;
			r.Inflate(-inset, -inset);
			if (_pathAndroidCollapse == null)
			{
				_pathAndroidCollapse = XPlatform.NewGraphicsPath();
			}
			int centerX = (r.Left + r.Right) / 2;
			int top = r.Top + r.Height / 3;
			int bottom = r.Bottom - r.Height / 3;
			_pathAndroidCollapse.Reset();
			_pathAndroidCollapse.MoveTo(r.Left, bottom);
			_pathAndroidCollapse.LineTo(centerX, top);
			_pathAndroidCollapse.LineTo(r.Right, bottom);
			int lw = (int)(2 * XPlatform.NativeViews.DevicePixelScaling);
			graphics.DrawPath(new XPen(drawColor, lw, XLineCap.Flat), _pathAndroidCollapse);

		}

		/// <summary>
		/// Takes a square of side min(width, height) from XUtils.CenterRectangle, then shrinks it
		/// by marginPct of its side on each edge. For 100×60 the side is 60 and the border is
		/// (int)7.5 = 7, giving 46×46.
		/// </summary>
		static Rectangle SquareRect(Rectangle availableRect, float marginPct = 0.125f)
		{
			int size = Math.Min(availableRect.Width, availableRect.Height);
			Rectangle r = XUtils.CenterRectangle(availableRect, new Size(size, size));
			int border = (int)(r.Height * marginPct);
			r.Inflate(-border, -border);
			return r;
		}

		/// <summary>
		/// Custom buttons supply TextDrawColor; any other view uses its ForeColor.
		/// </summary>
		static Color TextColor(XView parentView)
		{
			if (parentView is XCustomButton)
			{
				return ((XCustomButton)parentView).TextDrawColor;
			}
			else
			{
				return parentView.ForeColor;
			}
		}
	}
}
