using System;
using System.IO;

using Android.Graphics;

using XLib.Drawing;

namespace XLibAndroid.Drawing
{
	/// <summary>
	/// An XBitmap over an Android Bitmap.
	/// </summary>
	public class AndroidBitmap : XBitmap
	{
		Bitmap _bitmap;
		XImageFormat _format;

		public AndroidBitmap ()
		{
		}

		public AndroidBitmap (Bitmap bitmap)
		{
			_bitmap = bitmap;
		}

		public override object NativeObject
		{
			get { return _bitmap; }
		}

		public override XImageFormat Format
		{
			set { _format = value; }
		}

		public override int Width
		{
			get { return _bitmap != null ? _bitmap.Width : 0; }
		}

		public override int Height
		{
			get { return _bitmap != null ? _bitmap.Height : 0; }
		}

		/// <summary>
		/// Decodes the whole stream; false when it holds no image Android can read.
		/// </summary>
		public override bool Load (Stream stream)
		{
			_bitmap = BitmapFactory.DecodeStream (stream);
			return _bitmap != null;
		}

		public override void Dispose ()
		{
			if (_bitmap != null)
			{
				_bitmap.Recycle ();
				_bitmap = null;
			}
		}
	}
}
