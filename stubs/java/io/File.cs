// Stand-in for the Java class library: java.io.File
using System.IO;

namespace java.io
{
	public class File
	{
		// The separator of the platform the program runs on, so that getCanonicalPath() prefix checks hold.
		public static readonly string separator = Path.DirectorySeparatorChar.ToString();

		internal readonly string path;

		public File(string pathname)
		{
			path = pathname;
		}

		public File(string parent, string child)
		{
			path = child.Length == 0 || parent.EndsWith(separator, global::System.StringComparison.Ordinal) ? parent + child : parent + separator + child;
		}

		public bool exists()
		{
			return global::System.IO.File.Exists(path) || Directory.Exists(path);
		}

		public long length()
		{
			try
			{
				FileInfo info = new FileInfo(path);
				return info.Exists ? info.Length : 0L;
			}
			catch (global::System.Exception)
			{
				return 0L;
			}
		}

		public bool delete()
		{
			try
			{
				if (global::System.IO.File.Exists(path))
					global::System.IO.File.Delete(path);
				else
					Directory.Delete(path);
				return true;
			}
			catch (global::System.Exception)
			{
				return false;
			}
		}

		public bool renameTo(File dest)
		{
			try
			{
				// File.Move moves only files, so renaming a directory returns false in this stub,
				// unlike java.io.File, whose renameTo can rename a directory.
				global::System.IO.File.Move(path, dest.path);
				return true;
			}
			catch (global::System.Exception)
			{
				return false;
			}
		}

		public string getAbsolutePath()
		{
			return Path.GetFullPath(path);
		}

		// Resolves "." and ".." (symbolic links stay as they are).
		public string getCanonicalPath()
		{
			try
			{
				return Path.GetFullPath(path);
			}
			catch (global::System.Exception e) when (!(e is java.lang.Throwable))
			{
				throw IOException.of(e);
			}
		}
	}
}
