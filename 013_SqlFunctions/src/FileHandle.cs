using System;


namespace SqlFunctions
{
	/// <summary> Wraps a file or directory path and provides common file system
	/// operations on it.
	/// </summary>
	internal class FileHandle
	{
		/// <summary>The underlying file
		/// </summary>
		private System.IO.FileInfo fileInfo;
		private System.String originalPath; // this is needed in case fileInfo is null.


		internal FileHandle(System.String s)
		{
			this.originalPath = s;

			Exception ex = null;
			if (string.IsNullOrEmpty(s))
			{
				fileInfo = null;
			}
			else
			{
				try
				{
					fileInfo = new System.IO.FileInfo(s);
				}
				catch (Exception e)
				{
					fileInfo = null;
					ex = e;
				}
			}

			notFoundException = new System.IO.FileNotFoundException("File " + s + " not found.", ex);
		}

		/// <summary> Constructor for a given path and filename</summary>
		/// <param name="path">Directory path.
		/// </param>
		/// <param name="filename">File name.
		/// </param>
		internal FileHandle(System.String path, System.String filename) : this(CombinePath(path,filename))
		{
		}
		
		private static System.String CombinePath(string path, string filename)
		{
			System.String returnString;
			if (path.Equals("") && filename.Equals(""))
			{
				returnString = "";
			}
			else
            {
				returnString = System.IO.Path.Combine(path,filename);
            }
			return returnString;
		}
		
		/// <summary> Gets the name of the directory containing this file, or an
		/// empty string if there is no file.
		/// </summary>
		internal System.String GetDirectoryName()
		{
			System.String returnString = fileInfo == null?"":fileInfo.DirectoryName;
			return returnString;
		}

		internal System.String GetFileName()
		{
			string returnString;
			
			// if fileInfo == null, we need to return the "File" name.
			if (fileInfo == null)
				returnString = System.IO.Path.GetFileName(this.originalPath);
			else
				returnString = fileInfo.Name;

			return returnString;
		}

		/// <summary> Tests if the file or directory denoted by this pathname exists.
		/// </summary>
		/// <returns> <code>true</code> if and only if the file or directory exists;
		/// <code>false</code> otherwise
		/// </returns>
		internal bool IsPresent()
		{
			if (fileInfo != null)
				fileInfo.Refresh();
			return fileInfo != null && (fileInfo.Exists || this.DirectoryExists());
		}
		
		
		/// <summary> Deletes the file or directory denoted by this pathname. If
		/// this pathname denotes a directory, then the directory must be empty in
		/// order to be deleted.
		/// </summary>
		/// <returns> <code>true</code> if and only if the file or directory is
		/// successfully deleted; <code>false</code>otherwise
		/// </returns>
		internal bool Delete()
		{
			if (fileInfo == null)
				return false;

			try
			{
				if (this.DirectoryExists())
					System.IO.Directory.Delete(fileInfo.FullName);
				else
					fileInfo.Delete();
				return true;
			}
			catch (System.Exception)
			{
				return false;
			}
		}
		
		/// <summary> Returns the length of the file denoted by this pathname.
		/// </summary>
		/// <returns> The length, in bytes, of the file, or <code>0L</code> if the
		/// file does not exist or cannot be queried
		/// </returns>
		[System.Runtime.CompilerServices.SpecialName]
		internal long GetSize()
		{
			try
			{
				if (fileInfo != null)
					fileInfo.Refresh();
				return fileInfo != null && fileInfo.Exists ? fileInfo.Length : 0;
			}
			catch (System.Exception)
			{
				return 0;
			}
		}

		internal long GetLastWriteTimeMillis()
		{
			/*
			* Returns the last time this file was modified as a portable
			* timestamp
			*/
			if (fileInfo != null)
				fileInfo.Refresh();
			long rt = fileInfo != null ? EpochTime.ToUtcMillis(fileInfo.LastWriteTime.Ticks) : 0;
			return rt;
		}
		
		/// <summary> Sets the last write time of the file or directory from a portable
		/// timestamp.
		/// </summary>
		/// <returns> <code>true</code> if the time was set; <code>false</code> otherwise
		/// </returns>
		internal bool SetLastWriteTimeMillis(long i)
		{
			/*
			* The portable timestamp is converted into the local time of
			* the file system before it is applied.
			*/
			try
			{
				if (fileInfo == null)
					return false;

				if (this.DirectoryExists())
					new System.IO.DirectoryInfo(fileInfo.FullName).LastWriteTime = new System.DateTime(EpochTime.FromUtcMillis(i));
				else
				fileInfo.LastWriteTime = new System.DateTime (EpochTime.FromUtcMillis(i));

				return true;
			}
			catch (System.IO.IOException)
			{
				return false;
			}
		}
		
		/// <summary> Creates an empty file in the default temp directory.
		/// </summary>
		/// <returns> The path of the newly-created empty file
		/// </returns>
		private static System.String GetTempFileName()
		{
			string temp;

			temp = System.IO.Path.GetTempFileName();
			return temp;
		}
		
		internal static FileHandle CreateTemp(System.String prefix, System.String suffix)
		{
			FileHandle tempFile = new FileHandle(GetTempFileName());
			return tempFile;
		}

		/// <summary> The system-dependent default name-separator character, represented as a string.</summary>
		[System.Runtime.CompilerServices.SpecialName]
		public static System.String GetDirectorySeparator()
		{
			System.String rt = System.String.Concat (System.IO.Path.DirectorySeparatorChar);
			return rt;
		}

		internal bool CreateNewFile()
		{
			if (fileInfo == null)
			{
				if (notFoundException != null)
				{
					throw notFoundException;
				}
				return false;
			}

			if (fileInfo.Exists)
				return false;

			try
			{
				System.IO.FileStream simpleFile = new System.IO.FileStream(fileInfo.FullName, System.IO.FileMode.CreateNew);
				simpleFile.Close();
				return true;
			}
			catch (System.IO.IOException e)
			{
				// in various situations, the file may not exist even after
				// throwing this exception (if you don't have write permissions,
				// for instance), so we need to check.
				fileInfo.Refresh ();
				if (fileInfo.Exists)
					return false;

				throw e;
			}
		}

		internal bool MoveFileTo(FileHandle toTest)
		{
			/*
			* Will rename the file and return whether the rename operation
			* was successful
			*/
			if (fileInfo == null)
			{
				return false;
			}
			try
			{
				fileInfo.MoveTo(toTest.GetFullPath());
			}
			catch (System.Exception)
			{
				return false;
			}
			return true;
		}

		internal System.String GetFullPath()
		{
			/*
			* returns the absolute path to this file
			*/
			if (fileInfo == null)
			{
				if (notFoundException != null)
				{
					throw notFoundException;
				}
				return "";
			}

			return fileInfo.FullName;
		}

		internal System.String GetDisplayPath()
		{
			/*
			* Returns the absolute path, or the original path when
			* no file could be created for it
			*/
			if (fileInfo != null)
				return fileInfo.FullName;

			return this.originalPath;
		}

		internal bool DirectoryExists()
		{
			/*
			* Whether this path denotes an existing directory
			*/
			return fileInfo != null && System.IO.Directory.Exists(fileInfo.FullName);
		}

		internal bool IsFile()
		{
			/*
			* Whether this path denotes an existing file
			*/
			return fileInfo != null && System.IO.File.Exists(fileInfo.FullName);
		}

		internal bool CreateDirectory()
		{
			System.String temp;
			/*
			* Creates the directory, including any missing parent
			* directories
			*/
			if (fileInfo == null)
				return false;

			try
			{
				temp = fileInfo.FullName;
				System.IO.Directory.CreateDirectory(System.IO.Path.GetFullPath(fileInfo.FullName));
			}
			catch (System.Exception)
			{
				return false;
			}
			return true;
		}

		internal System.String[] ListNames()
		{
			System.String[] returnList;
            /*
			* Returns the names of all files and directories under
			* this directory.
			*/
			try
			{
				if (fileInfo == null)
					return null;

				System.String[] list = System.IO.Directory.GetFileSystemEntries(fileInfo.FullName);
				System.String[] list2 = new System.String[list.Length];
				for (System.Int32 i = 0; i < list2.Length; i++)
				{
					list2[i] = StringSlicer.p(list[i]);
					System.Int32 idx = list2[i].LastIndexOf('/');
					list2[i] = list2[i].Substring(idx + 1);
					idx = list2[i].LastIndexOf('\\');
					list2[i] = list2[i].Substring(idx + 1);
				}
				returnList = list2;
			}
			catch (System.Exception)
			{
				returnList = null;
			}
			
			return returnList;
		}

		internal System.String[] ListFiltered(IPredicateMatcher filter)
		{
			/*
			* Returns the names of all files and directories under
			* this directory that are accepted by the filter.
			*/
			System.String[] returnList;
			
			try
			{

				if (fileInfo == null)
					return null;

				System.String[] list = System.IO.Directory.GetFileSystemEntries(fileInfo.FullName);
				System.Collections.ArrayList list2 = new System.Collections.ArrayList();
				for (System.Int32 i = 0; i < list.Length; i++)
				{
					System.String n = StringSlicer.p(list[i]);
					System.Int32 idx = n.LastIndexOf('/');
					n = n.Substring(idx + 1);
					idx = n.LastIndexOf('\\');
					n = n.Substring(idx + 1);
					if (filter.Matches(this, n))
					{
						list2.Add(n);
					}
				}
				System.String[] list3 = new System.String[list2.Count];
				for (System.Int32 i = 0; i < list3.Length; i++)
				{
					list3[i] = (System.String) list2[i];
				}
				returnList = list3;
			}
			catch (System.Exception)
			{
				returnList = null;
			}
			
			return returnList;

		}

		[System.Runtime.CompilerServices.SpecialName]
		internal static char GetSeparatorChar()
		{
			/*
			* Character that separates directory and file names
			*/
			return System.IO.Path.DirectorySeparatorChar;
		}

		internal static System.IO.Stream OpenStream(System.String s, System.IO.FileMode f, System.IO.FileAccess m, System.IO.FileShare o)
		{
			/*
			* Opens a stream on the given file
			*/
			System.IO.Stream r = new System.IO.FileStream(s, f, m, o);
			return r;
		}
		
		private System.IO.FileNotFoundException notFoundException = null;
	}
}
