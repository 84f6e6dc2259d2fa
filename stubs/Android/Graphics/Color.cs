// Stand-in for the Android platform (Xamarin.Android API): Android.Graphics.Color.
using System;
using System.Globalization;

namespace Android.Graphics
{
	public struct Color : IEquatable<Color>
	{
		public byte A;
		public byte R;
		public byte G;
		public byte B;

		public Color (int argb)
		{
			A = (byte)(argb >> 24);
			R = (byte)(argb >> 16);
			G = (byte)(argb >> 8);
			B = (byte)argb;
		}

		public Color (byte r, byte g, byte b, byte a)
		{
			R = r;
			G = g;
			B = b;
			A = a;
		}

		public Color (int r, int g, int b) : this (r, g, b, 255)
		{
		}

		public Color (int r, int g, int b, int a)
		{
			R = (byte)r;
			G = (byte)g;
			B = (byte)b;
			A = (byte)a;
		}

		public int ToArgb ()
		{
			return (A << 24) | (R << 16) | (G << 8) | B;
		}

		public static Color Argb (int alpha, int red, int green, int blue)
		{
			return new Color (red, green, blue, alpha);
		}

		public static implicit operator int (Color color)
		{
			return color.ToArgb ();
		}

		public bool Equals (Color other) { return ToArgb () == other.ToArgb (); }
		public override bool Equals (object obj) { return obj is Color && Equals ((Color)obj); }
		public override int GetHashCode () { return ToArgb (); }

		public override string ToString ()
		{
			return string.Format ("Color [A={0}, R={1}, G={2}, B={3}]", A, R, G, B);
		}

		public static Color Transparent { get { return new Color (0); } }
		public static Color Black { get { return new Color (0, 0, 0); } }
		public static Color White { get { return new Color (255, 255, 255); } }
	}
}
