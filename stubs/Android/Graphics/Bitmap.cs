// Stand-in for the Android platform (Xamarin.Android API): Bitmap (a size, pixels that only
// EraseColor/SetPixel/DrawColor fill, and a record of what canvases drew on it) and
// BitmapFactory, which reads PNG, GIF and JPEG sizes.
using System;
using System.Collections.Generic;
using System.IO;

namespace Android.Graphics
{
	public sealed class Bitmap : Java.Lang.Object
	{
		public sealed class Config : Java.Lang.Object
		{
			public static readonly Config Argb8888 = new Config ("ARGB_8888");
			readonly string _name;
			Config (string name) { _name = name; }
			public override string ToString () { return _name; }
		}

		readonly int _width;
		readonly int _height;
		readonly Config _config;
		int [] _pixels;
		internal readonly List<CanvasOperation> Operations = new List<CanvasOperation> ();

		Bitmap (int width, int height, Config config)
		{
			if (width <= 0 || height <= 0)
				throw new Java.Lang.IllegalArgumentException ("width and height must be > 0");
			_width = width;
			_height = height;
			_config = config ?? Config.Argb8888;
			_pixels = new int [width * height];
		}

		public static Bitmap CreateBitmap (int width, int height, Config config)
		{
			return new Bitmap (width, height, config);
		}

		/// <summary>
		/// Reading the size of a recycled bitmap throws here, while Android logs a warning and
		/// returns it.
		/// </summary>
		public int Width { get { CheckRecycled (); return _width; } }
		public int Height { get { CheckRecycled (); return _height; } }

		public void Recycle ()
		{
			_pixels = null;
		}

		void CheckRecycled ()
		{
			if (_pixels == null)
				throw new Java.Lang.IllegalStateException ("Can't call on a recycled bitmap");
		}

		public void EraseColor (int color)
		{
			CheckRecycled ();
			Fill (0, 0, _width, _height, color);
		}

		internal void Fill (int left, int top, int right, int bottom, int color)
		{
			for (int y = Math.Max (0, top); y < Math.Min (_height, bottom); y++)
				for (int x = Math.Max (0, left); x < Math.Min (_width, right); x++)
					_pixels [y * _width + x] = color;
		}
	}

	public static class BitmapFactory
	{
		public class Options : Java.Lang.Object
		{
			public bool InJustDecodeBounds;
			public int InSampleSize;
			public Bitmap.Config InPreferredConfig;
			public int OutWidth;
			public int OutHeight;
			public string OutMimeType;
		}

		public static Bitmap DecodeStream (Stream stream)
		{
			return DecodeStream (stream, null, null);
		}

		public static Bitmap DecodeStream (Stream stream, Rect outPadding, Options opts)
		{
			if (stream == null)
				return null;
			var memory = new MemoryStream ();
			stream.CopyTo (memory);
			var data = memory.ToArray ();
			return DecodeByteArray (data, 0, data.Length, opts);
		}

		/// <summary>Reads the image size; null (as on Android) when the data is no image it knows.</summary>
		public static Bitmap DecodeByteArray (byte [] data, int offset, int length, Options opts)
		{
			int width, height;
			string mime;
			// Only PNG, GIF and JPEG headers are read; WebP or BMP data, which Android decodes,
			// gives null here.
			if (!ReadSize (data, offset, length, out width, out height, out mime)) {
				if (opts != null) {
					opts.OutWidth = opts.OutHeight = -1;
					opts.OutMimeType = null;
				}
				return null;
			}
			// Any sample size divides here, e.g. 100 px at 3 gives 33, while Android rounds it
			// down to a power of 2 and gives 50.
			int sample = opts != null && opts.InSampleSize > 1 ? opts.InSampleSize : 1;
			width = Math.Max (1, width / sample);
			height = Math.Max (1, height / sample);
			if (opts != null) {
				opts.OutWidth = width;
				opts.OutHeight = height;
				opts.OutMimeType = mime;
				if (opts.InJustDecodeBounds)
					return null;
			}
			// The bitmap carries the size only; its pixels stay zero instead of holding the
			// decoded image.
			return Bitmap.CreateBitmap (width, height, opts != null && opts.InPreferredConfig != null ? opts.InPreferredConfig : Bitmap.Config.Argb8888);
		}

		static int BigEndian32 (byte [] d, int i) { return (d [i] << 24) | (d [i + 1] << 16) | (d [i + 2] << 8) | d [i + 3]; }
		static int BigEndian16 (byte [] d, int i) { return (d [i] << 8) | d [i + 1]; }

		static bool ReadSize (byte [] d, int o, int n, out int width, out int height, out string mime)
		{
			width = height = 0;
			mime = null;
			// PNG: signature, then the IHDR chunk holding width and height.
			if (n >= 24 && d [o] == 0x89 && d [o + 1] == 'P' && d [o + 2] == 'N' && d [o + 3] == 'G'
				&& d [o + 12] == 'I' && d [o + 13] == 'H' && d [o + 14] == 'D' && d [o + 15] == 'R') {
				width = BigEndian32 (d, o + 16);
				height = BigEndian32 (d, o + 20);
				mime = "image/png";
			} else if (n >= 10 && d [o] == 'G' && d [o + 1] == 'I' && d [o + 2] == 'F' && d [o + 3] == '8') {
				width = d [o + 6] | (d [o + 7] << 8);
				height = d [o + 8] | (d [o + 9] << 8);
				mime = "image/gif";
			} else if (n >= 4 && d [o] == 0xFF && d [o + 1] == 0xD8) {
				// JPEG: walk the segments to a start-of-frame marker.
				int i = o + 2;
				while (i + 9 < o + n && d [i] == 0xFF) {
					int marker = d [i + 1];
					int segmentLength = BigEndian16 (d, i + 2);
					if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC) {
						height = BigEndian16 (d, i + 5);
						width = BigEndian16 (d, i + 7);
						mime = "image/jpeg";
						break;
					}
					i += 2 + segmentLength;
				}
			}
			return width > 0 && height > 0;
		}
	}
}
