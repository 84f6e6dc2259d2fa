/*
 * Shared drawing enums, plus a brush type that paints one solid colour.
 */
using System.Drawing;

namespace XLib.Drawing
{
	public enum XDirection4Way
	{
		None = 0,
		/// <summary>
		/// Aliases share values, so Up, North and Top compare equal.
		/// </summary>
		Top = 1, Up = 1, North = 1,
		Right = 2, East = 2,
		Bottom = 3, Down = 3, South = 3,
		Left = 4, West = 4,
	}

	public enum XLineCap
	{
		Flat = 0,
		Square,
		Round,
	}

	public enum XLineJoin
	{
		Mitre = 0,
		Bevel,
		Round,
	}

	public enum XContentAlignment
	{
		// Standard C# ContentAlignment enum:
		TopLeft = 0x001, TopCenter = 0x002, TopRight = 0x004,
		/// <summary>
		/// One bit per position, with each row in its own hex digit.
		/// </summary>
		MiddleLeft = 0x010, MiddleCenter = 0x020, MiddleRight = 0x040,
		BottomLeft = 0x100, BottomCenter = 0x200, BottomRight = 0x400,
	}

	public class XSolidBrush : XBrush
	{
		public Color Color;
	}
}
