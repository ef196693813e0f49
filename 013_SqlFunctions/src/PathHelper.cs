using System;
using System.IO;
namespace SqlFunctions 
{
	/// <summary>
	/// Wraps a path. file is null for an empty or invalid name, and most members then report an
	/// empty value, return false or throw.
	/// </summary>
	internal sealed  class PathHelper
	{
		private System.IO.FileInfo file;
		private string path;
		private System.IO.FileNotFoundException notFoundException = null;
		internal PathHelper(string fileName)
		{
			this.path = fileName;
			// A null name throws here, before the try. An empty name gives no FileInfo.
			if (fileName.Equals(""))
				this.file = null;
			else
			{
				try
				{
					this.file = new System.IO.FileInfo(fileName);
				}
				catch (System.Exception)
				{
					this.file = null;
				}
			}
			// Built eagerly so that GetFullPath can throw it when file is null.
			this.notFoundException = new System.IO.FileNotFoundException("File " + fileName + " not found.");
			return ;
		}
		/// <summary> 
		/// Filename from a path 
		/// </summary>
		internal string GetName()
		{
			string name = default(string);
			if (this.file == null)
				name = "";
			else
				name = this.file.Name;
			return name;
		}
		/// <summary> 
		/// Existence 
		/// </summary>
		internal bool Exists()
		{
			bool exists = default(bool);
			if (this.file == null)
				exists = false;
			else
				exists = this.file.Exists || (this.IsDirectory());
			return exists;
		}
		/// <summary> 
		/// Delete a file or directory from disk 
		/// </summary>
		/// <returns> 
		/// true if file was succesfully deleted
		/// </returns>
		internal bool Delete()
		{
			bool deleted = default(bool);
			// Returns false if operation did not succeed 
			try
			{
				// Directory.Delete without recursion fails on a non-empty directory, which is
				// reported as false.
				if (this.IsDirectory())
					System.IO.Directory.Delete(this.file.FullName);
				else
					this.file.Delete();
				deleted = true;
			}
			catch (System.Exception)
			{
				deleted = false;
			}
			return deleted;
		}
		/// <summary> 
		/// Length of file.  This call will not throw an exception. 
		/// </summary>
		internal long GetSize()
		{
			// A missing file, or no file at all, gives 0 instead of an exception.
			try
			{
				return this.file.Length;
			}
			catch (System.Exception)
			{
				return 0L;
			}
		}
		/// <summary> 
		/// Last write time 
		/// </summary>
		internal long GetModifiedTime()
		{
			long time = default(long);
			// Requires file; a helper built from an empty or invalid name throws here.
			time = UnixTime.ToUnixMillis(this.file.LastWriteTime.Ticks);
			return time;
		}
		/// <summary> 
		/// This returns a random filename that can be used for a temporary filename 
		/// </summary>
		internal static SqlFunctions.PathHelper CreateTemp(string directory)
		{
			string fileName = null;
			SqlFunctions.PathHelper helper;
			if (string.IsNullOrEmpty(directory))
			{
				// GetTempFileName creates an empty file on disk. The directory branch only builds
				// a name and creates nothing.
				fileName = System.IO.Path.GetTempFileName();
			}
			else
			{
				fileName = System.IO.Path.Combine(directory, System.IO.Path.GetRandomFileName());
			}
			helper = new SqlFunctions.PathHelper(fileName);
			return helper;
		}
		/// <summary> 
		/// Return the full path name to the file, or directory 
		/// </summary>
		internal string GetFullPath()
		{
			string fullPath = default(string);
			if (this.file == null)
				throw this.notFoundException;
			fullPath = this.file.FullName;
			return fullPath;
		}
		/// <summary> 
		/// Return full path name 
		/// </summary>
		internal string GetPathOrDefault()
		{
			string fullPath = default(string);
			if (this.file != null)
				fullPath = this.file.FullName;
			else
				fullPath = this.path;
			return fullPath;
		}
		/// <summary> 
		/// Check if name is a directory 
		/// </summary>
		internal bool IsDirectory()
		{
			bool isDirectory = default(bool);
			if (this.file == null)
				isDirectory = false;
			else
				isDirectory = System.IO.Directory.Exists(this.file.FullName);
			return isDirectory;
		}
		/// <summary> 
		/// Create the directories for the file path if they do not exist.  The last part of the path 
		/// is assumed to be the file name and is not created as a directory. 
		/// </summary>
		internal bool EnsureDirectory()
		{
			bool created = default(bool);
			created = this.CreateDirectories(false);
			return created;
		}
		/// <summary> 
		/// Create the directories for the file path if they do not exist.  The last part of the path 
		/// is optionally considered to be the file name if isDirectory is false and will not be created 
		/// as a directory. 
		/// </summary>
		internal bool CreateDirectories(bool isDirectory)
		{
			string fullName = default(string);
			bool created;
			try
			{
				fullName = (this.file.FullName);
				// A path with an extension is taken as a file and only its parent is created;
				// otherwise the whole path becomes a directory. For example, "a/b.txt" creates
				// "a", but "a/b" creates "a/b".
				if (!isDirectory && System.IO.Path.HasExtension(this.file.FullName))
				{
					System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(this.file.FullName));
				}
				else
				{
					System.IO.Directory.CreateDirectory(System.IO.Path.GetFullPath(this.file.FullName));
				}
				created = true;
			}
			catch (System.Exception)
			{
				created = false;
			}
			return created;
		}
		/// <summary> 
		/// The separator of subdirectories 
		/// </summary>
		internal static char GetSeparator()
		{
			char separator = default(char);
			separator = System.IO.Path.DirectorySeparatorChar;
			return separator;
		}
		internal static System.IO.Stream OpenStream(string fileName, System.IO.FileMode mode, System.IO.FileAccess access, System.IO.FileShare share)
		{
			System.IO.Stream stream = default(System.IO.Stream);
			stream = new System.IO.FileStream(fileName, mode, access, share);
			return stream;
		}
	}
}
