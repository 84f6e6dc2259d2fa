using System;
using System.Collections.Generic;
using System.Drawing;

using Android.Content;
using Android.Graphics;

using XLib;
using XLib.Drawing;
using XLib.Native;

using Color = System.Drawing.Color;

namespace XLibAndroid.Drawing
{
	/// <summary>
	/// NativeGraphics on an Android Canvas. Sizes are device pixels; font sizes are scaled by the
	/// display density, as TextView does.
	/// </summary>
	public class AndroidGraphics : NativeGraphics
	{
		Context _context;
		Canvas _canvas;
		Rectangle _clip;

		public AndroidGraphics (Context context, Canvas canvas, Rectangle clip)
		{
			_context = context;
			_canvas = canvas;
			_clip = clip;
		}

		public Rectangle Bounds
		{
			get { return _clip; }
		}

		public void Dispose ()
		{
		}

		#region Paints

		static Paint FillPaint (Color color)
		{
			var paint = new Paint (PaintFlags.AntiAlias);
			paint.Color = color.ToAndroidColor ();
			paint.SetStyle (Paint.Style.Fill);
			return paint;
		}

		static Paint StrokePaint (XPen xpen)
		{
			var paint = new Paint (PaintFlags.AntiAlias);
			paint.Color = xpen.Color.ToAndroidColor ();
			paint.SetStyle (Paint.Style.Stroke);
			paint.StrokeWidth = xpen.Width;
			paint.StrokeCap = xpen.LineCap == XLineCap.Round ? Paint.Cap.Round :
				xpen.LineCap == XLineCap.Square ? Paint.Cap.Square : Paint.Cap.Butt;
			paint.StrokeJoin = xpen.LineJoin == XLineJoin.Round ? Paint.Join.Round :
				xpen.LineJoin == XLineJoin.Bevel ? Paint.Join.Bevel : Paint.Join.Miter;
			return paint;
		}

		/// <summary>
		/// A paint for the font: its typeface, bold faked when the face has no bold, and its size
		/// scaled by density.
		/// </summary>
		internal static Paint TextPaint (XFont xfont, float density)
		{
			var paint = new Paint (PaintFlags.AntiAlias);
			var typeface = xfont.ToNativeTypeface ();
			paint.SetTypeface (typeface);
			paint.FakeBoldText = xfont.Bold && !typeface.IsBold;
			paint.TextSize = xfont.Size * density;
			return paint;
		}

		internal static float LineHeight (Paint paint)
		{
			var fm = paint.GetFontMetrics ();
			return fm.Descent - fm.Ascent + fm.Leading;
		}

		/// <summary>
		/// Splits text into lines: a '\n' always breaks, and with wordWrap a line breaks at the last
		/// space that keeps it inside availableWidth (a word wider than that is broken where it
		/// overflows).
		/// </summary>
		internal static List<string> WrapLines (Paint paint, string text, float availableWidth, bool wordWrap)
		{
			var lines = new List<string> ();
			foreach (string rawLine in (text ?? "").Replace ("\r\n", "\n").Split ('\n'))
			{
				if (!wordWrap || paint.MeasureText (rawLine) <= availableWidth)
				{
					lines.Add (rawLine);
					continue;
				}
				string line = "";
				foreach (string word in rawLine.Split (' '))
				{
					string candidate = line.Length == 0 ? word : line + " " + word;
					if (paint.MeasureText (candidate) <= availableWidth)
					{
						line = candidate;
						continue;
					}
					if (line.Length > 0)
					{
						lines.Add (line);
					}
					line = word;
					while (line.Length > 1 && paint.MeasureText (line) > availableWidth)
					{
						int fit = 1;
						while (fit < line.Length - 1 && paint.MeasureText (line.Substring (0, fit + 1)) <= availableWidth)
						{
							fit++;
						}
						lines.Add (line.Substring (0, fit));
						line = line.Substring (fit);
					}
				}
				lines.Add (line);
			}
			return lines;
		}

		#endregion

		#region NativeGraphics

		public void DrawLine (XPen xpen, int x1, int y1, int x2, int y2)
		{
			_canvas.DrawLine (x1, y1, x2, y2, StrokePaint (xpen));
		}

		public void DrawArc (XPen xpen, Rectangle r, float startAngle, float sweepAngle)
		{
			_canvas.DrawArc (new RectF (r.Left, r.Top, r.Right, r.Bottom), startAngle, sweepAngle, false, StrokePaint (xpen));
		}

		public void FillEllipse (Color color, Rectangle r)
		{
			_canvas.DrawOval (new RectF (r.Left, r.Top, r.Right, r.Bottom), FillPaint (color));
		}

		public void DrawRectangle (XPen xpen, Rectangle r)
		{
			_canvas.DrawRect (r.Left, r.Top, r.Right, r.Bottom, StrokePaint (xpen));
		}

		public void FillRectangle (Color color, Rectangle r)
		{
			_canvas.DrawRect (r.Left, r.Top, r.Right, r.Bottom, FillPaint (color));
		}

		public void DrawPath (XPen xpen, XGraphicsPath xpath)
		{
			_canvas.DrawPath (((AndroidGraphicsPath)xpath).NativePath, StrokePaint (xpen));
		}

		public void FillPath (Color color, XGraphicsPath xpath)
		{
			_canvas.DrawPath (((AndroidGraphicsPath)xpath).NativePath, FillPaint (color));
		}

		/// <summary>
		/// A gradient runs across the path's bounds at the brush's angle (degrees clockwise from
		/// the x axis, so 90 goes from Color1 at the top to Color2 at the bottom).
		/// </summary>
		public void FillPath (XBrush xbrush, XGraphicsPath xpath)
		{
			if (xbrush is XSolidBrush)
			{
				FillPath (((XSolidBrush)xbrush).Color, xpath);
				return;
			}
			var gradient = xbrush as XGradientBrush;
			if (gradient == null)
			{
				XLog.NotSupported (this, "FillPath with " + xbrush);
				return;
			}
			double rad = gradient.Angle * Math.PI / 180;
			float dx = (float)Math.Cos (rad), dy = (float)Math.Sin (rad);
			float cx = (xpath.BoundsLeft + xpath.BoundsRight) / 2;
			float cy = (xpath.BoundsTop + xpath.BoundsBottom) / 2;
			float half = (Math.Abs (dx) * (xpath.BoundsRight - xpath.BoundsLeft) +
				Math.Abs (dy) * (xpath.BoundsBottom - xpath.BoundsTop)) / 2;

			var paint = FillPaint (gradient.Color1);
			paint.SetShader (new LinearGradient (cx - dx * half, cy - dy * half, cx + dx * half, cy + dy * half,
				gradient.Color1.ToAndroidColor (), gradient.Color2.ToAndroidColor (), Shader.TileMode.Clamp));
			_canvas.DrawPath (((AndroidGraphicsPath)xpath).NativePath, paint);
		}

		/// <summary>
		/// The text is wrapped at word boundaries inside the bounds and the block of lines is placed
		/// by the alignment; each line is aligned on its own, and nothing is drawn outside the bounds.
		/// </summary>
		public void DrawText (string text, XFont font, Rectangle bounds, Color color, XContentAlignment alignment)
		{
			if (string.IsNullOrEmpty (text))
			{
				return;
			}
			var paint = TextPaint (font, _context.Resources.DisplayMetrics.Density);
			paint.Color = color.ToAndroidColor ();
			var fm = paint.GetFontMetrics ();
			float lineHeight = LineHeight (paint);
			var lines = WrapLines (paint, text, bounds.Width, true);

			float blockHeight = lines.Count * lineHeight;
			float y = bounds.Top;
			if (alignment.IsVerticalMiddle ())
			{
				y += (bounds.Height - blockHeight) / 2;
			}
			else if (alignment.IsBottom ())
			{
				y += bounds.Height - blockHeight;
			}

			_canvas.Save ();
			_canvas.ClipRect (bounds.Left, bounds.Top, bounds.Right, bounds.Bottom);
			foreach (string line in lines)
			{
				float lineWidth = paint.MeasureText (line);
				float x = bounds.Left;
				if (alignment.IsHorizontalMiddle ())
				{
					x += (bounds.Width - lineWidth) / 2;
				}
				else if (alignment.IsRight ())
				{
					x += bounds.Width - lineWidth;
				}
				_canvas.DrawText (line, x, y - fm.Ascent, paint);
				y += lineHeight;
			}
			_canvas.Restore ();
		}

		public void DrawImage (XBitmap xbmp, Rectangle r)
		{
			DrawImage (xbmp, r, Rectangle.Empty, 1f);
		}

		/// <summary>
		/// The bitmap is scaled to r and only its part inside clipRect is drawn (an empty clipRect
		/// draws all of it), with the opacity as alpha.
		/// </summary>
		public void DrawImage (XBitmap xbmp, Rectangle r, Rectangle clipRect, float opacity)
		{
			var bitmap = xbmp != null ? xbmp.NativeObject as Bitmap : null;
			if (bitmap == null || r.Width <= 0 || r.Height <= 0)
			{
				return;
			}
			Rectangle dst = clipRect.IsEmpty ? r : Rectangle.Intersect (r, clipRect);
			if (dst.Width <= 0 || dst.Height <= 0)
			{
				return;
			}
			float sx = (float)bitmap.Width / r.Width, sy = (float)bitmap.Height / r.Height;
			var src = new Rect ((int)((dst.Left - r.Left) * sx), (int)((dst.Top - r.Top) * sy),
				(int)Math.Ceiling ((dst.Right - r.Left) * sx), (int)Math.Ceiling ((dst.Bottom - r.Top) * sy));

			var paint = new Paint (PaintFlags.FilterBitmap);
			paint.Alpha = (int)(opacity * 255);
			_canvas.DrawBitmap (bitmap, src, new Rect (dst.Left, dst.Top, dst.Right, dst.Bottom), paint);
		}

		#endregion
	}
}
