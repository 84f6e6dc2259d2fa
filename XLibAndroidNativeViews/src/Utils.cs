using System;
using System.Drawing;

using Android.Graphics;
using Android.OS;

using XLib.Drawing;

using Color = Android.Graphics.Color;

namespace XLibAndroid
{
	/// <summary>
	/// Small conversions between Android and .NET types.
	/// </summary>
	public static class Utils
	{
		public static Rectangle ToNetRectangle (Rect rect)
		{
			return new Rectangle (rect.Left, rect.Top, rect.Right - rect.Left, rect.Bottom - rect.Top);
		}

		/// <summary>
		/// True when the device runs an Android API level below the given one.
		/// </summary>
		public static bool ApiLessThan (int apiLevel)
		{
			return (int)Build.VERSION.SdkInt < apiLevel;
		}
	}

	public static class AndroidExtensions
	{
		public static Color ToAndroidColor (this System.Drawing.Color color)
		{
			return new Color (color.R, color.G, color.B, color.A);
		}

		/// <summary>
		/// XFont's generic names map to Android's families, "" to the default face; any other name
		/// is looked up as a family name. Bold fonts get the bold style.
		/// </summary>
		public static Typeface ToNativeTypeface (this XFont xfont)
		{
			var style = xfont.Bold ? TypefaceStyle.Bold : TypefaceStyle.Normal;
			string name = xfont.Name ?? "";

			Typeface family;
			if (name == XFont.GenericSansSerifName)
			{
				family = Typeface.SansSerif;
			}
			else if (name == XFont.GenericSerifName)
			{
				family = Typeface.Serif;
			}
			else if (name == XFont.GenericMonospaceName)
			{
				family = Typeface.Monospace;
			}
			else if (name == "")
			{
				family = Typeface.Default;
			}
			else
			{
				return Typeface.Create (name, style);
			}
			return Typeface.Create (family, style);
		}
	}
}
