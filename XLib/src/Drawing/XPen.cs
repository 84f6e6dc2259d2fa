/*
 * Pen settings used for stroked drawing. Constructors default to black, width 1 and flat caps.
 * LineJoin is set by no constructor, so it starts at its enum default.
 */
using System.Drawing;

namespace XLib.Drawing
{
	public class XPen
	{
		public XPen()
		{
			Color = Color.Black;
			Width = 1.0f;
			LineCap = XLineCap.Flat;
		}

		public XPen(Color color)
		{
			Color = color;
			Width = 1.0f;
			LineCap = XLineCap.Flat;
		}

		public XPen(Color color, float width)
		{
			Color = color;
			Width = width;
			LineCap = XLineCap.Flat;
		}

		public XPen(Color color, float width, XLineCap lineCap)
		{
			Color = color;
			Width = width;
			LineCap = lineCap;
		}

		public Color Color { get; set; }

		public float Width { get; set; }

		public XLineCap LineCap { get; set; }

		public XLineJoin LineJoin { get; set; }
	}
}
