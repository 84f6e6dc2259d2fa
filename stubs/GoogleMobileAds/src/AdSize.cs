// A stand-in for the Google Mobile Ads / Play services API (Android.Gms.Ads): banner sizes in dp,
// turned into pixels with the context's display metrics.
using Android.Content;
using Android.Util;

namespace Android.Gms.Ads
{
	public class AdSize
	{
		/// <summary>
		/// A width that takes the whole screen width.
		/// </summary>
		public const int FullWidth = -1;
		/// <summary>
		/// A height picked from the screen height: 32 dp up to 400 dp, 50 dp up to 720 dp, 90 dp
		/// above.
		/// </summary>
		public const int AutoHeight = -2;

		public static readonly AdSize SmartBanner = new AdSize (FullWidth, AutoHeight);

		readonly int _width;
		readonly int _height;

		public AdSize (int width, int height)
		{
			_width = width;
			_height = height;
		}

		public int GetWidthInPixels (Context context)
		{
			DisplayMetrics metrics = context.Resources.DisplayMetrics;
			if (_width == FullWidth)
			{
				return metrics.WidthPixels;
			}
			return (int)(_width * metrics.Density + 0.5f);
		}

		public int GetHeightInPixels (Context context)
		{
			DisplayMetrics metrics = context.Resources.DisplayMetrics;
			int heightDp = _height;
			if (_height == AutoHeight)
			{
				float screenHeightDp = metrics.HeightPixels / metrics.Density;
				heightDp = screenHeightDp <= 400 ? 32 : screenHeightDp <= 720 ? 50 : 90;
			}
			return (int)(heightDp * metrics.Density + 0.5f);
		}
	}
}
