/*
 * Brush that fills with a gradient between two colours at a given angle.
 */
using System.Drawing;

namespace XLib.Drawing
{
	public class XGradientBrush : XBrush
	{
		public Color Color1;
		public Color Color2;
		public float Angle;

		public XGradientBrush(Color color1, Color color2, float angle)
		{
			Color1 = color1;
			Color2 = color2;
			Angle = angle;
		}
	}
}
