using System;
using System.IO;
using System.Reflection;

namespace XLib.Drawing
{
	public abstract class XBitmap : IDisposable
	{
		/// <summary>
		/// Returns null when the resource is not found. The stream is disposed after Load, so Load
		/// must read everything it needs before returning.
		/// </summary>
		public static XBitmap FromResource(Assembly asm, string resourceName)
		{
			// see https://docs.microsoft.com/en-us/dotnet/desktop/winforms/advanced/how-to-load-files-that-are-embedded-as-resources?redirectedfrom=MSDN&view=netframeworkdesktop-4.8
			// for embedding in a Winforms app
			// if using wildcard paths, they seem to use namespace at head
			using (Stream stream = XPlatform.GetEmbeddedResourceStream(asm, resourceName))
			{
				if (stream == null)
				{
					return null;
				}
				XBitmap bitmap = XPlatform.NewBitmap();
				bitmap.Load(stream);
				return bitmap;
			}
		}

		#region abstract members
		public abstract object NativeObject { get; }
		public abstract XImageFormat Format { set; }
		public abstract int Width { get; }
		public abstract int Height { get; }
		public abstract bool Load(System.IO.Stream stream);
		public abstract void Dispose();
		#endregion
	}
}
