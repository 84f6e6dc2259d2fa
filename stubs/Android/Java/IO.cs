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

		public File (string parent, string child) : this (System.IO.Path.Combine (parent, child))
		{
		}

		public File (File parent, string child) : this (parent.Path, child)
		{
		}

		public string Path { get { return _path; } }
		public string AbsolutePath { get { return System.IO.Path.GetFullPath (_path); } }
		public string Name { get { return System.IO.Path.GetFileName (_path.TrimEnd ('/')); } }
		public string Parent { get { return System.IO.Path.GetDirectoryName (_path); } }
		public bool IsDirectory { get { return Directory.Exists (_path); } }
		public bool IsFile { get { return System.IO.File.Exists (_path); } }

		public bool Exists ()
		{
			return Directory.Exists (_path) || System.IO.File.Exists (_path);
		}

		public bool Mkdirs ()
		{
			if (Exists ())
				return false;
			Directory.CreateDirectory (_path);
			return true;
		}

		public bool Delete ()
		{
			if (Directory.Exists (_path)) {
				if (Directory.GetFileSystemEntries (_path).Length > 0)
					return false;
				Directory.Delete (_path);
				return true;
			}
			if (System.IO.File.Exists (_path)) {
				System.IO.File.Delete (_path);
				return true;
			}
			return false;
		}

		public override string ToString ()
		{
			return _path;
		}
	}
}
