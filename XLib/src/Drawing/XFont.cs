/*
 * Font description plus font-size fitting. XFont keeps its name, size and bold flag in XObject
 * storage, and unset name or size fall back to XPlatform defaults. Measuring goes through
 * XPlatform.MeasureText and XPlatform.GetFontMetrics. FontSizeToFit copies a prototype font and
 * binary-searches its size until the measured text fits a target box. XFontMetrics is a plain
 * holder for one font's metrics, and TopSpace is derived from them.
 */
using System;
using System.Drawing;
using XLib.Native;

namespace XLib.Drawing
{
    public class XFont : XObject
    {
		public static string GenericSansSerifName = "GenericSansSerif";
		public static string GenericSerifName = "GenericSerif";
		public static string GenericMonospaceName = "GenericMonospace";

		public XFont()
        {
        }

		/// <summary>
		/// Copies name, size and bold from the prototype, so later changes to either font do not
		/// affect the other.
		/// </summary>
		public XFont(XFont prototype)
		{
			this.Name = prototype.Name;
			this.Size = prototype.Size;
			this.Bold = prototype.Bold;
		}

		/// <summary>
		/// Same as the copy constructor, but the size comes from the argument instead of the
		/// prototype.
		/// </summary>
		public XFont(XFont prototype, float size)
		{
			this.Name = prototype.Name;
			this.Size = size;
			this.Bold = prototype.Bold;
		}

		public override string Name
        {
            get { return GetString(XPlatform.DefaultFontName); }
            set { Set(value); }
        }

        public float Size
        {
            get { return GetFloat(XPlatform.DefaultFontSize); }
            set { Set(value); }
        }

        public bool Bold
        {
            get { return GetBool(); }
            set { Set(value); }
        }

		/// <summary>
		/// Returns the measured height of a single "M", so each read makes a platform measurement
		/// call.
		/// </summary>
		public int Height
		{
			get
			{
				// slowish - call MeasureText
				return XPlatform.MeasureText(this, "M").Height;
			}
		}

		#region Static Methods

		static XFont _defaultFont = null;
		static XFontMetrics _defaultFontMetrics = null;
		/// <summary>
		/// Created lazily on first read and reused afterwards; it sets nothing, so its name and
		/// size are the platform defaults.
		/// </summary>
		public static XFont DefaultFont
		{
			get
			{
				if (_defaultFont==null)
				{
					// default font uses default size
					_defaultFont = new XFont();
				}
				return _defaultFont;
			}
		}
		#endregion

		public override string ToString()
		{
			string s = $"'{Name}', {Size}";
			if (Bold)
			{
				s += ", Bold";
			}
			return "{" + s + "}";
		}

		/// <summary>
		/// Searches sizes from 2 to 250.
		/// </summary>
		public static float FontSizeToFit(string text, int targetWidth, int targetHeight, XFont fontPrototype, bool OmitAscenderSpace = false, bool OmitDescenderSpace = false)
		{
			return FontSizeToFit(text, targetWidth, targetHeight, fontPrototype, 2, 250, OmitAscenderSpace, OmitDescenderSpace);
		}
		/// <summary>
		/// Binary search: each pass tries the midpoint and moves max down if the text overflows, or
		/// min up if it fits. With 2..250 the range of 248 halves to 0.484 after 9 passes, the
		/// first trying 126. The result is always a size that fit, or minFontSize if none did.
		/// </summary>
		public static float FontSizeToFit(string text, int targetWidth, int targetHeight, XFont fontPrototype, float minFontSize, float maxFontSize, bool omitAscenderSpace = false, bool omitDescenderSpace = false)
		{
			float max = maxFontSize;
			float min = minFontSize;
			float target = 0.5f;    // 0.1 is too accurate - gives "scale from 2.9999 to 3.0001" which is a little disorientating
			XFont font = new XFont(fontPrototype);

			XFontMetrics fontMetrics = null;
			// Stops once the remaining range is 0.5 points or less.
			while (max - min > target)
			{
				font.Size = (max + min) / 2;

				// for speed, we ask for the size of big rectangle
				// we subtract the space for ascent and descent from the height
				// of the rendered text to approximate how it will look with desired text alignment
				Size s = XPlatform.MeasureText(font, text, availableWidth: int.MaxValue / 4 * 3, wordWrap: false);
				// Metrics are fetched only when one of the omit flags is set, and the two blocks
				// below read them only under those same flags.
				if (omitAscenderSpace || omitDescenderSpace)
				{
					fontMetrics = XPlatform.GetFontMetrics(font);
				}
				if (omitAscenderSpace)
				{
					s.Height -= (int)fontMetrics.TopSpace; // space above "Hello"
				}
				if (omitDescenderSpace)
				{
					s.Height -= (int)fontMetrics.Descent; // space below "Hello"
				}
				// A size counts as too big if either dimension overflows.
				if (s.Width > targetWidth || s.Height > targetHeight)
				{
					max = font.Size;
				}
				else
				{
					min = font.Size;
				}
			}
			// return font size rounded down, 1dp
			return ((int)(min * 10)) / 10.0f;
		}
	}

	/// <summary>
	/// Raw metrics of one font, filled in by the platform.
	/// </summary>
	public class XFontMetrics
	{
		public String NativeName;
		public float SizeInPoints;
		public float LineSpacing;
		public float Ascent;
		public float Descent;
		/// <summary>
		/// The part of the line spacing above the ascent, e.g. LineSpacing 20 and Ascent 16 give 4.
		/// </summary>
		public float TopSpace
		{
			get
			{
				return LineSpacing - Ascent;
			}
		}

		public override string ToString()
		{
			return "{" + $"{nameof(SizeInPoints)}={SizeInPoints}, " +
							$"{nameof(LineSpacing)}={LineSpacing}, " +
							$"{nameof(Ascent)}={Ascent}, " +
							$"{nameof(Descent)}={Descent}" + "}";
		}
	}

}
