// Stand-in for the Android platform (Xamarin.Android API): Paint, Typeface, Shader and the
// plain font model that Paint and TextView measure text with.
using System;
using System.Collections.Generic;

namespace Android.Graphics
{
	/// <summary>
	/// The stand-in's font model, the same for every typeface: each character advances
	/// 0.5 x text size (zero-width space, CR and LF advance 0); ascent is -0.9 x size, descent
	/// 0.3 x size, so a line is 1.2 x size high.
	/// </summary>
	internal static class FontModel
	{
		public const float AdvanceFactor = 0.5f;
		public const float AscentFactor = -0.9f;
		public const float DescentFactor = 0.3f;

		public static float Advance (char c, float textSize, float scaleX)
		{
			if (c == '\u200B' || c == '\uFEFF' || c == '\r' || c == '\n')
				return 0;
			return AdvanceFactor * textSize * scaleX;
		}

		public static float Measure (string text, int start, int end, float textSize, float scaleX)
		{
			float width = 0;
			for (int i = start; i < end; i++)
				width += Advance (text [i], textSize, scaleX);
			return width;
		}

		/// <summary>As Wrap, each line with its start offset in the text.</summary>
		public static List<KeyValuePair<int, string>> WrapLines (string text, float width, float textSize, float scaleX)
		{
			var lines = new List<KeyValuePair<int, string>> ();
			text = text ?? "";
			int paragraphStart = 0;
			foreach (var paragraph in text.Split ('\n')) {
				int p0 = paragraphStart;
				paragraphStart += paragraph.Length + 1;
				if (width < 0) {
					lines.Add (new KeyValuePair<int, string> (p0, paragraph));
					continue;
				}
				int lineStart = 0;
				int i = 0;
				float lineWidth = 0;
				while (i < paragraph.Length) {
					int wordEnd = i;
					while (wordEnd < paragraph.Length && paragraph [wordEnd] != ' ')
						wordEnd++;
					int spaceEnd = wordEnd;
					while (spaceEnd < paragraph.Length && paragraph [spaceEnd] == ' ')
						spaceEnd++;
					float wordWidth = Measure (paragraph, i, wordEnd, textSize, scaleX);
					float spaceWidth = Measure (paragraph, wordEnd, spaceEnd, textSize, scaleX);
					if (lineWidth + wordWidth <= width) {
						lineWidth += wordWidth + spaceWidth;
						i = spaceEnd;
						continue;
					}
					if (i > lineStart) {
						lines.Add (new KeyValuePair<int, string> (p0 + lineStart, paragraph.Substring (lineStart, i - lineStart)));
						lineStart = i;
						lineWidth = 0;
						continue;
					}
					// A word wider than the line: break it between characters.
					int j = i;
					float w = 0;
					while (j < wordEnd && (j == i || w + Advance (paragraph [j], textSize, scaleX) <= width))
						w += Advance (paragraph [j++], textSize, scaleX);
					lines.Add (new KeyValuePair<int, string> (p0 + lineStart, paragraph.Substring (lineStart, j - lineStart)));
					lineStart = i = j;
					lineWidth = 0;
				}
				if (lineStart < paragraph.Length || lineStart == 0)
					lines.Add (new KeyValuePair<int, string> (p0 + lineStart, paragraph.Substring (lineStart)));
			}
			return lines;
		}

		/// <summary>Width of a line without its trailing spaces.</summary>
		public static float LineWidth (string line, float textSize, float scaleX)
		{
			return Measure (line.TrimEnd (' '), 0, line.TrimEnd (' ').Length, textSize, scaleX);
		}
	}

	[Flags]
	public enum PaintFlags
	{
		AntiAlias = 1, FilterBitmap = 2, FakeBoldText = 32
	}

	public enum TypefaceStyle
	{
		Normal = 0, Bold = 1, Italic = 2
	}

	public class Typeface : Java.Lang.Object
	{
		static readonly Dictionary<string, Typeface> _cache = new Dictionary<string, Typeface> ();
		static readonly Dictionary<string, string> _aliases = new Dictionary<string, string> (StringComparer.OrdinalIgnoreCase) {
			{ "sans-serif", "sans-serif" }, { "arial", "sans-serif" }, { "helvetica", "sans-serif" },
			{ "tahoma", "sans-serif" }, { "verdana", "sans-serif" }, { "sans-serif-light", "sans-serif-light" },
			{ "sans-serif-medium", "sans-serif-medium" }, { "sans-serif-condensed", "sans-serif-condensed" },
			{ "sans-serif-thin", "sans-serif-thin" }, { "serif", "serif" }, { "times", "serif" },
			{ "times new roman", "serif" }, { "georgia", "serif" }, { "palatino", "serif" },
			{ "monospace", "monospace" }, { "courier", "serif-monospace" }, { "courier new", "serif-monospace" },
			{ "serif-monospace", "serif-monospace" }, { "casual", "casual" }, { "cursive", "cursive" }
		};

		readonly string _family;
		readonly TypefaceStyle _style;

		Typeface (string family, TypefaceStyle style)
		{
			_family = family;
			_style = style;
		}

		public static Typeface Default { get { return Create ((string)null, TypefaceStyle.Normal); } }
		public static Typeface SansSerif { get { return Create ("sans-serif", TypefaceStyle.Normal); } }
		public static Typeface Serif { get { return Create ("serif", TypefaceStyle.Normal); } }
		public static Typeface Monospace { get { return Create ("monospace", TypefaceStyle.Normal); } }

		/// <summary>Same family and style give the same instance; an unknown family falls back to sans-serif.</summary>
		public static Typeface Create (string familyName, TypefaceStyle style)
		{
			string family;
			if (string.IsNullOrEmpty (familyName) || !_aliases.TryGetValue (familyName, out family))
				family = "sans-serif";
			string key = family + "/" + (int)style;
			lock (_cache) {
				Typeface typeface;
				if (!_cache.TryGetValue (key, out typeface))
					_cache [key] = typeface = new Typeface (family, style);
				return typeface;
			}
		}

		public static Typeface Create (Typeface family, TypefaceStyle style)
		{
			return Create (family != null ? family._family : null, style);
		}

		public static Typeface DefaultFromStyle (TypefaceStyle style)
		{
			return Create ((string)null, style);
		}

		public TypefaceStyle Style { get { return _style; } }
		public bool IsBold { get { return (_style & TypefaceStyle.Bold) != 0; } }

		public override string ToString ()
		{
			return "Typeface(" + _family + ", " + _style + ")";
		}
	}

	public class Shader : Java.Lang.Object
	{
		public sealed class TileMode : Java.Lang.Object
		{
			public static readonly TileMode Clamp = new TileMode ("CLAMP");
			readonly string _name;
			TileMode (string name) { _name = name; }
			public override string ToString () { return _name; }
		}
	}

	public class LinearGradient : Shader
	{
		public LinearGradient (float x0, float y0, float x1, float y1, Color color0, Color color1, Shader.TileMode tile)
			: this (x0, y0, x1, y1, new int [] { color0.ToArgb (), color1.ToArgb () }, null, tile)
		{
		}

		public LinearGradient (float x0, float y0, float x1, float y1, int [] colors, float [] positions, Shader.TileMode tile)
		{
			if (colors == null || colors.Length < 2)
				throw new Java.Lang.IllegalArgumentException ("needs >= 2 number of colors");
			if (positions != null && positions.Length != colors.Length)
				throw new Java.Lang.IllegalArgumentException ("color and position arrays must be of equal length");
			X0 = x0;
			Y0 = y0;
			X1 = x1;
			Y1 = y1;
			Colors = (int [])colors.Clone ();
			Positions = positions != null ? (float [])positions.Clone () : null;
			Tile = tile;
		}

		// Stand-in record of what the gradient was made with (read by tests).
		public float X0 { get; private set; }
		public float Y0 { get; private set; }
		public float X1 { get; private set; }
		public float Y1 { get; private set; }
		public int [] Colors { get; private set; }
		public float [] Positions { get; private set; }
		public Shader.TileMode Tile { get; private set; }
	}

	public class Paint : Java.Lang.Object
	{
		public sealed class Style : Java.Lang.Object
		{
			public static readonly Style Fill = new Style ("FILL");
			public static readonly Style Stroke = new Style ("STROKE");
			readonly string _name;
			Style (string name) { _name = name; }
			public override string ToString () { return _name; }
		}

		public sealed class Cap : Java.Lang.Object
		{
			public static readonly Cap Butt = new Cap ("BUTT");
			public static readonly Cap Round = new Cap ("ROUND");
			public static readonly Cap Square = new Cap ("SQUARE");
			readonly string _name;
			Cap (string name) { _name = name; }
			public override string ToString () { return _name; }
		}

		public sealed class Join : Java.Lang.Object
		{
			public static readonly Join Miter = new Join ("MITER");
			public static readonly Join Round = new Join ("ROUND");
			public static readonly Join Bevel = new Join ("BEVEL");
			readonly string _name;
			Join (string name) { _name = name; }
			public override string ToString () { return _name; }
		}

		public sealed class Align : Java.Lang.Object
		{
			public static readonly Align Left = new Align ("LEFT");
			public static readonly Align Center = new Align ("CENTER");
			public static readonly Align Right = new Align ("RIGHT");
			readonly string _name;
			Align (string name) { _name = name; }
			public override string ToString () { return _name; }
		}

		public class FontMetrics : Java.Lang.Object
		{
			public float Top;
			public float Ascent;
			public float Descent;
			public float Bottom;
			public float Leading;
		}

		public class FontMetricsInt : Java.Lang.Object
		{
			public int Top;
			public int Ascent;
			public int Descent;
			public int Bottom;
			public int Leading;
		}

		Style _style;
		Shader _shader;

		public Paint ()
		{
			Reset ();
		}

		public Paint (PaintFlags flags) : this ()
		{
			Flags = flags;
		}

		public Paint (Paint paint) : this ()
		{
			Set (paint);
		}

		public void Reset ()
		{
			Flags = 0;
			Color = Color.Black;
			_style = Style.Fill;
			StrokeWidth = 0;
			StrokeCap = Cap.Butt;
			StrokeJoin = Join.Miter;
			StrokeMiter = 4;
			TextSize = 12;
			TextScaleX = 1;
			TextSkewX = 0;
			TextAlign = Align.Left;
			Typeface = null;
			_shader = null;
			ClearShadowLayer ();
		}

		public void Set (Paint src)
		{
			Flags = src.Flags;
			Color = src.Color;
			_style = src._style;
			StrokeWidth = src.StrokeWidth;
			StrokeCap = src.StrokeCap;
			StrokeJoin = src.StrokeJoin;
			StrokeMiter = src.StrokeMiter;
			TextSize = src.TextSize;
			TextScaleX = src.TextScaleX;
			TextSkewX = src.TextSkewX;
			TextAlign = src.TextAlign;
			Typeface = src.Typeface;
			_shader = src._shader;
			ShadowLayerRadius = src.ShadowLayerRadius;
			ShadowLayerDx = src.ShadowLayerDx;
			ShadowLayerDy = src.ShadowLayerDy;
			ShadowLayerColor = src.ShadowLayerColor;
		}

		public PaintFlags Flags { get; set; }

		public bool FakeBoldText {
			get { return (Flags & PaintFlags.FakeBoldText) != 0; }
			set { Flags = value ? Flags | PaintFlags.FakeBoldText : Flags & ~PaintFlags.FakeBoldText; }
		}

		public Color Color { get; set; }

		public int Alpha {
			get { return Color.A; }
			set { var c = Color; c.A = (byte)Math.Max (0, Math.Min (255, value)); Color = c; }
		}

		public void SetStyle (Style style) { _style = style ?? Style.Fill; }

		public float StrokeWidth { get; set; }
		public Cap StrokeCap { get; set; }
		public Join StrokeJoin { get; set; }
		public float StrokeMiter { get; set; }

		public float TextSize { get; set; }
		public float TextScaleX { get; set; }
		public float TextSkewX { get; set; }
		public Align TextAlign { get; set; }
		public Typeface Typeface { get; set; }

		public Typeface SetTypeface (Typeface typeface)
		{
			Typeface = typeface;
			return typeface;
		}

		public Shader Shader { get { return _shader; } }

		public Shader SetShader (Shader shader)
		{
			_shader = shader;
			return shader;
		}

		public float ShadowLayerRadius { get; private set; }
		public float ShadowLayerDx { get; private set; }
		public float ShadowLayerDy { get; private set; }
		public int ShadowLayerColor { get; private set; }

		public void SetShadowLayer (float radius, float dx, float dy, Color shadowColor)
		{
			SetShadowLayer (radius, dx, dy, shadowColor.ToArgb ());
		}

		public void SetShadowLayer (float radius, float dx, float dy, int shadowColor)
		{
			ShadowLayerRadius = radius;
			ShadowLayerDx = dx;
			ShadowLayerDy = dy;
			ShadowLayerColor = shadowColor;
		}

		public void ClearShadowLayer ()
		{
			SetShadowLayer (0, 0, 0, 0);
		}

		// Text measuring, all through FontModel.

		public float MeasureText (string text)
		{
			return MeasureText (text, 0, text.Length);
		}

		public float MeasureText (string text, int start, int end)
		{
			// Typeface, fake bold and skew never change the width here, unlike on Android: "Hi" at
			// size 16 measures 16 in any font.
			return FontModel.Measure (text, start, end, TextSize, TextScaleX);
		}

		/// <summary>
		/// The same for every typeface: size 20 gives ascent -18, descent 6 and spacing 24.
		/// </summary>
		public float Ascent () { return FontModel.AscentFactor * TextSize; }
		public float Descent () { return FontModel.DescentFactor * TextSize; }
		public float FontSpacing { get { return Descent () - Ascent (); } }

		public FontMetrics GetFontMetrics ()
		{
			var fm = new FontMetrics ();
			GetFontMetrics (fm);
			return fm;
		}

		public float GetFontMetrics (FontMetrics metrics)
		{
			if (metrics != null) {
				// Top and bottom equal ascent and descent here; Android's fonts usually reach
				// beyond them.
				metrics.Ascent = metrics.Top = Ascent ();
				metrics.Descent = metrics.Bottom = Descent ();
				metrics.Leading = 0;
			}
			return FontSpacing;
		}

		/// <summary>Rounded metrics; the returned spacing is round(1.2 x size), the line height TextView uses.</summary>
		public int GetFontMetricsInt (FontMetricsInt metrics)
		{
			// Descent is ascent plus rounded spacing, not rounded alone: at size 12, ascent -10.8
			// rounds to -11 and spacing 14.4 to 14, so descent is 3, not 4.
			int ascent = (int)Math.Round (Ascent ());
			int spacing = (int)Math.Round (FontSpacing);
			if (metrics != null) {
				metrics.Top = metrics.Ascent = ascent;
				metrics.Bottom = metrics.Descent = ascent + spacing;
				metrics.Leading = 0;
			}
			return spacing;
		}
	}
}
