/*
 * The drawing operations each platform's canvas wrapper must provide: lines, arcs, rectangles,
 * ellipses, paths, text and images. It is disposable, so the canvas can release native resources.
 */
using System;
using System.Drawing;
using XLib.Drawing;

namespace XLib.Native
{
	/// <summary>
	/// Interface for a native Canvas class.
	/// </summary>
	public interface NativeGraphics : IDisposable
	{
		Rectangle Bounds { get; }
		void DrawLine (XPen xpen, int x1, int y1, int x2, int y2);
		void DrawArc (XPen xpen, Rectangle r, float startAngle, float sweepAngle);
		void FillEllipse (Color color, Rectangle r);
		void DrawRectangle (XPen xpen, Rectangle r);
		void FillRectangle (Color color, Rectangle r);
		void DrawPath (XPen xpen, XGraphicsPath xpath);
		void FillPath (Color color, XGraphicsPath xpath);
		/// <summary>
		/// Path fills come in two forms: a plain colour or an XBrush such as XSolidBrush.
		/// </summary>
		void FillPath (XBrush xbrush, XGraphicsPath xpath);
		void DrawText (string text, XFont font, Rectangle bounds, Color color, XContentAlignment alignment);
		void DrawImage (XBitmap xbmp, Rectangle r);
		/// <summary>
		/// Overload that draws with a clip rectangle and an opacity.
		/// </summary>
		void DrawImage (XBitmap xbmp, Rectangle r, Rectangle clipRect, float opacity);
	}
}
