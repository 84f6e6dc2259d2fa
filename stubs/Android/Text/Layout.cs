// Stand-in for the Android platform (Xamarin.Android API): Layout and StaticLayout, laying text
// out in lines with the stand-in's font model.
using System;
using System.Collections.Generic;
using Android.Graphics;
using Java.Lang;

namespace Android.Text
{
	public abstract class Layout : Java.Lang.Object
	{
		public sealed class Alignment : Java.Lang.Object
		{
			public static readonly Alignment AlignNormal = new Alignment ();
			public static readonly Alignment AlignOpposite = new Alignment ();
			public static readonly Alignment AlignCenter = new Alignment ();
		}

		/// <summary>Width of the widest paragraph, unwrapped.</summary>
		public static float GetDesiredWidth (string source, TextPaint paint)
		{
			float width = 0;
			foreach (var line in source.Split ('\n'))
				width = System.Math.Max (width, paint.MeasureText (line));
			return width;
		}

		public static float GetDesiredWidth (ICharSequence source, TextPaint paint)
		{
			return GetDesiredWidth (source.ToString (), paint);
		}
	}

	public class StaticLayout : Layout
	{
		readonly string _text;
		readonly TextPaint _paint;
		readonly int _width;
		readonly Alignment _alignment;
		readonly List<string> _lines;
		readonly List<int> _lineStarts = new List<int> ();
		readonly int _lineHeight;
		readonly int _ascent;

		public StaticLayout (string source, TextPaint paint, int width, Alignment align, float spacingmult, float spacingadd, bool includepad)
		{
			_text = source ?? "";
			_paint = paint;
			_width = width;
			_alignment = align ?? Alignment.AlignNormal;
			var fm = paint.GetFontMetricsInt ();
			_ascent = fm.Ascent;
			_lineHeight = (int)System.Math.Round ((fm.Descent - fm.Ascent) * spacingmult + spacingadd);
			_lines = FontModel.Wrap (_text, width, paint.TextSize, paint.TextScaleX);
			int pos = 0;
			foreach (var line in _lines) {
				pos = _text.IndexOf (line, pos, StringComparison.Ordinal);
				_lineStarts.Add (pos);
				pos += line.Length;
			}
		}

		public StaticLayout (ICharSequence source, TextPaint paint, int width, Alignment align, float spacingmult, float spacingadd, bool includepad)
			: this (source != null ? source.ToString () : "", paint, width, align, spacingmult, spacingadd, includepad)
		{
		}

		public int LineCount { get { return _lines.Count; } }
		public int Width { get { return _width; } }
		public int Height { get { return _lines.Count * _lineHeight; } }
		public TextPaint Paint { get { return _paint; } }
		public string Text { get { return _text; } }
		public Alignment GetAlignment () { return _alignment; }

		public int GetLineTop (int line) { return line * _lineHeight; }
		public int GetLineBottom (int line) { return (line + 1) * _lineHeight; }
		public int GetLineBaseline (int line) { return line * _lineHeight - _ascent; }
		public int GetLineAscent (int line) { return _ascent; }
		public int GetLineDescent (int line) { return _lineHeight + _ascent; }
		public int GetLineStart (int line) { return line >= _lines.Count ? _text.Length : _lineStarts [line]; }
		public int GetLineEnd (int line) { return _lineStarts [line] + _lines [line].Length + (line < _lines.Count - 1 && _text.Length > _lineStarts [line] + _lines [line].Length && _text [_lineStarts [line] + _lines [line].Length] == '\n' ? 1 : 0); }
		public float GetLineWidth (int line) { return FontModel.LineWidth (_lines [line], _paint.TextSize, _paint.TextScaleX); }

		public float GetLineLeft (int line)
		{
			float free = _width - GetLineWidth (line);
			if (_alignment == Alignment.AlignCenter)
				return free / 2;
			return _alignment == Alignment.AlignOpposite ? free : 0;
		}

		public float GetLineRight (int line) { return GetLineLeft (line) + GetLineWidth (line); }

		public int GetLineForVertical (int vertical)
		{
			return System.Math.Max (0, System.Math.Min (_lines.Count - 1, vertical / System.Math.Max (1, _lineHeight)));
		}

		public void Draw (Canvas canvas)
		{
			for (int i = 0; i < _lines.Count; i++)
				canvas.DrawText (_lines [i].TrimEnd (' '), GetLineLeft (i), GetLineBaseline (i), _paint);
		}
	}
}
