// Stand-in for the Android platform (Xamarin.Android API): java.io.File over the host's folders.
using System.IO;

namespace Java.IO
{
	public class File : Java.Lang.Object
	{
		readonly string _path;

		public File (string path)
		{
			_path = path;
		}

		public string AbsolutePath { get { return System.IO.Path.GetFullPath (_path); } }

		public override string ToString ()
		{
			return _path;
		}
	}
}
