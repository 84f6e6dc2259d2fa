/*
 * Holds the custom cell-draw delegate (used by the colour picker's swatch) and the cell alignment
 * flags.
 */
using System.Drawing;
using XLib.Drawing;
using XLib.Native.Views;

namespace XLib.Views
{
	public delegate void XViewDrawMethod (XView xView, XGraphics graphics, Rectangle drawRect);

	public enum XTableCellAlignment
	{
		// Standard C# ContentAlignment enum:
		Default = 0,
		TopLeft = 0x001, TopCenter = 0x002, TopRight = 0x004,
		MiddleLeft = 0x010, MiddleCenter = 0x020, MiddleRight = 0x040,
		BottomLeft = 0x100, BottomCenter = 0x200, BottomRight = 0x400,
		// additional values:
		FillCell = 0x800,
	}
}
