// Stand-in for the Android platform (Xamarin.Android API): the colour spans.
using Android.Graphics;

namespace Android.Text.Style
{
	/// <summary>
	/// Unlike Android's CharacterStyle, this declares no abstract UpdateDrawState for spans to
	/// implement.
	/// </summary>
	public abstract class CharacterStyle : Java.Lang.Object
	{
	}

	public class ForegroundColorSpan : CharacterStyle
	{
		public ForegroundColorSpan (Color color) : this (color.ToArgb ())
		{
		}

		public ForegroundColorSpan (int color)
		{
			ForegroundColor = color;
		}

		public int ForegroundColor { get; private set; }
	}

	public class BackgroundColorSpan : CharacterStyle
	{
		public BackgroundColorSpan (Color color) : this (color.ToArgb ())
		{
		}

		public BackgroundColorSpan (int color)
		{
			BackgroundColor = color;
		}

		public int BackgroundColor { get; private set; }
	}
}
