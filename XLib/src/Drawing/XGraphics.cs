/*
 * Drawing surface handed to drawing code. Each method forwards unchanged to the wrapped
 * NativeGraphics, which does the platform work. The wrapper owns that object: disposing the
 * XGraphics disposes it too, so the native graphics must not be used afterwards.
 */
using System;
using System.Drawing;
using XLib.Native;

namespace XLib.Drawing
{
	public class XGraphics : IDisposable
    {
		XLib.Native.NativeGraphics _nativeGraphics;

		/// <summary>
		/// Stores the native graphics without copying it; this instance takes over disposing it.
		/// </summary>
		public XGraphics(XLib.Native.NativeGraphics graphics)
		{
			_nativeGraphics = graphics;
		}

		/// <summary>
		/// Disposes the wrapped native graphics; the XGraphics must not be drawn on afterwards.
		/// </summary>
		public void Dispose()
		{
			_nativeGraphics.Dispose();
		}

		public Rectangle Bounds
		{
			get { return _nativeGraphics.Bounds; }
		}

		public void DrawLine(XPen xpen, int x1, int y1, int x2, int y2)
		{
			_nativeGraphics.DrawLine(xpen, x1, y1, x2, y2);
		}

		public void DrawArc(XPen xpen, Rectangle r, float startAngle, float sweepAngle)
		{
			_nativeGraphics.DrawArc(xpen, r, startAngle, sweepAngle);
		}

		public void DrawRectangle(XPen xpen, Rectangle r)
		{
			_nativeGraphics.DrawRectangle(xpen, r);
		}

		public void FillEllipse(Color color, Rectangle r)
		{
			_nativeGraphics.FillEllipse(color, r);
		}

		public void FillRectangle(Color color, Rectangle r)
		{
			_nativeGraphics.FillRectangle(color, r);
		}

		public void DrawPath(XPen xpen, XGraphicsPath xpath)
		{
			_nativeGraphics.DrawPath(xpen, xpath);
		}

		public void FillPath(Color color, XGraphicsPath xpath)
		{
			_nativeGraphics.FillPath(color, xpath);
		}

		/// <summary>
		/// Brush overload of FillPath, e.g. for an XGradientBrush, instead of a solid colour.
		/// </summary>
		public void FillPath(XBrush xbrush, XGraphicsPath xpath)
		{
			_nativeGraphics.FillPath(xbrush, xpath);
		}

		public void DrawText(string text, XFont font, Rectangle bounds, Color color, XContentAlignment alignment)
		{
			_nativeGraphics.DrawText(text, font, bounds, color, alignment);
		}

		public void DrawImage(XBitmap xbmp, Rectangle r)
		{
			_nativeGraphics.DrawImage(xbmp, r);
		}

		public void DrawImage(XBitmap xbmp, Rectangle r, Rectangle clipRect, float opacity)
		{
			_nativeGraphics.DrawImage(xbmp, r, clipRect, opacity);
		}
	}
}
