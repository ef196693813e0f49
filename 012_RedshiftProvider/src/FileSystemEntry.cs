using System;
namespace RedshiftProvider {
using System;

/// <summary> A file abstraction.
/// </summary>
internal class FileSystemEntry
{
	private System.IO.FileInfo info;
	private string pathName;
	private System.IO.FileNotFoundException notFoundException = null;

	/// <summary> Constructor for the file object.</summary>
	/// <param name="pathname">The file path and name.
	/// </param>
	internal FileSystemEntry(System.String pathname)
	{
	  pathName = pathname;
          System.Exception cause = null;
	  if(System.Object.Equals(pathname, null) || pathname.Length == 0)
	  {
			this.info = null;
	  }
	  else
	  {
		  try
		  {
				this.info = new System.IO.FileInfo(pathname);
		  }
		  catch(System.Exception e)
		  {
			  this.info = null;
			  cause = e;
		  }
	  }
	  this.notFoundException = new System.IO.FileNotFoundException(
		  "File " + pathname + " not found.", cause);
	}

	/// <summary> Constructor for the file object.</summary>
	/// <param name="parent">The parent path.
	/// </param>
	/// <param name="child">The child filename.
	/// </param>
	internal FileSystemEntry(System.String parent, System.String child) : this(Combine(parent,child))
	{
	}

	/// <summary> Method to concatenate path names and filenames.</summary>
	/// <param name="parent">The parent path.
	/// </param>
	/// <param name="child">The child filename.
	/// </param>
	private static System.String Combine(System.String parent, System.String child)
	{
		System.String combined;
		if(parent.Equals("") && child.Equals(""))
		{
			combined = "";
		}
		else
		{
			
			combined = System.IO.Path.Combine(parent, child);
		}
		return combined;
	}

	/// <summary> Returns the directory name of the file.
	/// <P>
	/// If the path is invalid the directory name will be blank.
	/// </summary>
	/// <returns>The directory name.
	/// </returns>
	internal System.String GetDirectory()
	{
		System.String path = (System.Object.Equals(this.info, null)) ? "" : this.info.DirectoryName;
		return path;
	}

	/// <summary>Returns the file name</summary>
	/// <returns>The file name.
	/// 
	/// </returns>
	internal System.String GetName()
	{
		System.String r;
		if(System.Object.Equals(this.info, null))
		{
			r = System.IO.Path.GetFileName(this.pathName);
		}
		else 
		{
			r = this.info.Name;
		}
		return r;
	}

	/// <summary> Returns a boolean specifying existence or not</summary>
	/// <returns>Boolean to indicate existence or not.
	/// </returns>
	internal bool Exists()
	{
		bool exists;
	    if(System.Object.Equals(this.info, null))
	    {
			exists = false;
	    }
	    else
	    {
			this.info.Refresh();
			exists = ((this.info.Exists) || IsDirectory());
	    }
		return exists;
	}

	/// <summary> Deletes the file or directory.
	/// </summary>
	/// <returns> true of the file is deleted or false if the deletion fails.
	/// </returns>
	internal bool Delete()
	{
		bool deleted;
        if(System.Object.Equals(this.info, null))
        {
				deleted = false;
        }
        else
        {
			try
			{
									if (IsDirectory())
						System.IO.Directory.Delete(this.info.FullName);
					else
						this.info.Delete();
					deleted = true;
				}
					catch(System.Exception )
					{
						deleted = false;
					}
			}
			return deleted;           
	}

	/// <returns> The length in bytes of the contents of the named file.
	/// </returns>
	internal long GetLength()
	{
		try
		{
			if(!System.Object.Equals(this.info, null))
			{
				this.info.Refresh();
			}
			return ((!System.Object.Equals(this.info, null)) && (this.info.Exists))?this.info.Length:0;
		}
		catch(System.Exception )
		{
			return 0;
		}
	}

	/// <returns> The time the file was last modified
	/// </returns>
	internal long GetModifiedTime()
	{
		if(!System.Object.Equals(this.info, null))
		{
			this.info.Refresh();
		}
		long lastModified = !System.Object.Equals(this.info, null)?UnixTimeConverter.ToUnixMilliseconds(this.info.LastWriteTime.Ticks):0;
		return lastModified;
	}

	/// <summary> Set the modification time.</summary>
	/// <param name="lastModified">The time the file was last modified.
	/// </param>
	/// <returns> A boolean if the last modified date is set.
	/// </returns>
	internal bool SetModifiedTime(long lastModified)
	{
		bool fileStampSet;
		try
		{
			if(System.Object.Equals(this.info, null))
			{
				fileStampSet = false;
			}
			else
			{
				if (IsDirectory())
					new System.IO.DirectoryInfo(this.info.FullName).LastWriteTime = new System.DateTime(UnixTimeConverter.FromUnixMilliseconds(lastModified));
				else
					this.info.LastWriteTime = new System.DateTime(UnixTimeConverter.FromUnixMilliseconds(lastModified));
				fileStampSet = true;
			}
		}
			catch(System.IO.IOException )
			{
				fileStampSet = false;
			}
	    return fileStampSet;
	}

	/// <summary> Returns the characters to use as path separator.
	/// 
	/// </summary>
	/// <returns> The path separator.
	/// </returns>
	public static System.String DirectorySeparatorString()
	{
	    System.String r = ""+System.IO.Path.DirectorySeparatorChar;
	    return r;
	}

	/// <summary>Creates a new empty file</summary>
	/// <returns> Boolean if the file could be created.</returns>
	internal bool Create()
	{
		bool created;
		if(System.Object.Equals(this.info, null))
		{
			if(!System.Object.Equals(this.notFoundException, null))
			{
				throw this.notFoundException;
			}
			else
			{
				created = false;
			}
		}
		else
		{
			if(this.info.Exists)
			{
				created = false;
			}
			else
			{
				try
				{
					new System.IO.FileStream(this.info.FullName, System.IO.FileMode.CreateNew).Close();
					created = true;
				}
				catch(System.IO.IOException ioe)
				{
					this.info.Refresh();
					if(this.info.Exists)
					{
						created = false;
					}
					else
					{
						throw ioe;
					}
				}
			}
		}
		return created;
	}

	/// <summary>Renames the file denoted by this object</summary>
	/// <param name="dest">The new name of the file.
	/// </param>
	/// <returns>If the file has been successfully renamed
	/// </returns>
	internal bool MoveTo(FileSystemEntry dest)
	{
		bool renamed;
		if(System.Object.Equals(this.info, null))
		{
			renamed = false;
		}
		else
		{
			try
			{
				this.info.MoveTo(dest.GetFullPath());
				renamed = true;
			}
				catch(System.Exception )
				{
					renamed = false;
				}
		}
		return renamed;
	}

	/// <returns> The absolute path name of this file
	/// </returns>
	internal System.String GetFullPath()
	{
		System.String path;
		if(Object.Equals(this.info, null))
		{
			if(!System.Object.Equals(this.notFoundException, null))
			{
				throw this.notFoundException;
			}
			else
			{
				path = "";
			}
		}
		else
		{
			path = this.info.FullName;
		}
		return path;
	}

	/// <returns> The path name of this file
	/// </returns>
	internal System.String GetPath()
	{
		System.String path;
		if(!System.Object.Equals(this.info, null))
		{
			path = this.info.FullName;
		}
		else
		{
			path = this.pathName;
		}
		return path;
	}

	/// <returns> a boolean for checking whether this file is actually a directory.
	/// </returns>
	internal bool IsDirectory()
	{
		bool exists;
		if(System.Object.Equals(this.info, null))
		{
			exists = false;
		}
		else
		{
			exists = System.IO.Directory.Exists(this.info.FullName);
		}
		return exists;
	}

	/// <returns> A boolean for checking whether this file is actually a file.
	/// </returns>
	internal bool IsFile()
	{
		bool exists;
		if(Object.Equals(this.info, null))
		{
			exists = false;
		}
		else
		{
			exists = System.IO.File.Exists(this.info.FullName);
		}
		return exists;
	}

	/// <summary> Create the directory denoted by this abstract pathname.
	/// </summary>
	/// <returns> A boolean indicating whether the directory was created or not.
	/// </returns>
	internal bool CreateDirectory()
	{
		bool created;
		if(System.Object.Equals(this.info, null))
		{
			created = false;
		}
		else
		{
			try
			{
							System.IO.Directory.CreateDirectory(System.IO.Path.
								GetFullPath(this.info.FullName));
				created = true;
				}
				catch(System.Exception)
				{
					created = false;
				}
		}
		return created;
	}

	/// <returns> An array of all the files immediately in the directory
	/// represented by this abstract pathname
	/// 
	/// </returns>
	internal System.String[] GetEntryNames()
	{
		System.String[] entries;
		try
		{
			if(System.Object.Equals(this.info, null))
			{
				return null;
			}
			else
			{
				System.String[] elements = System.IO.Directory.GetFileSystemEntries(this.info.FullName);
				entries = new System.String[elements.Length];
				for(int i = 0; i < entries.Length; i++)
				{
					entries[i] = StringUtil3.C(elements[i]);
					int stindex = entries[i].LastIndexOf('/');
					entries[i] = entries[i].Substring(stindex + 1);
					stindex = entries[i].LastIndexOf('\\');
					entries[i] = entries[i].Substring(stindex + 1);
				}
			}
			return entries;
		}
		catch (System.Exception)
		{
			return null;
		}
		
	}

	/// <summary> Returns the names of the entries in the directory
	/// denoted by this abstract pathname that satisfy the specified filter.
	/// </summary>
	internal System.String[] GetFilteredEntryNames(IOptionMatcher filter)
	{
		System.String[] strs;
		try
		{
			if(System.Object.Equals(this.info, null))
			{
				return null;
			}
			else
			{
				System.String[] entries = System.IO.Directory.GetFileSystemEntries(this.info.FullName);
				System.Collections.ArrayList filteredEntries = new System.Collections.ArrayList();
				for(int i = 0; i < entries.Length; i++)
				{
					System.String entry = StringUtil3.C(entries[i]);
        	int stindex = entry.LastIndexOf('/');
        	entry = entry.Substring(stindex + 1);
        	stindex = entry.LastIndexOf('\\');
        	entry = entry.Substring(stindex + 1);
					if(filter.Yb(this, entry))
					{
						filteredEntries.Add((System.Object) entry);
					}
				} 
				System.String[] entriesarray = new System.String[filteredEntries.Count];
				for(int j = 0; j < entriesarray.Length; j++)
				{
					entriesarray[j] = (System.String) filteredEntries[j];
				}
				strs = entriesarray;
				return strs;
			}
		}
		catch (System.Exception)
		{
			return null;
		}
	}

	/// <returns> The character that is used as the name separator
	/// </returns>
	internal static char DirectorySeparatorChar()
	{
		char separator = System.IO.Path.DirectorySeparatorChar;
		return separator;
	}

	/// <summary>Opens a file stream.</summary>
	/// <param name="fileName">Holds the name of the file to open.
	/// </param>
	/// <param name="fileMode">Holds the mode under which to open the file.
	/// </param>
	/// <param name="fileAccess">Holds the access modifier for the file either Read or Write.
	/// </param>
	/// <param name="fileShare">Holds the type of sharing the file has.
	/// </param>
	/// <returns> A reference to a stream that points to the newly created filestream.
	/// </returns>
	internal static System.IO.Stream OpenStream(System.String fileName, System.IO.FileMode fileMode, System.IO.FileAccess fileAccess, System.IO.FileShare fileShare)
	{
		System.IO.Stream aFileStream = new System.IO.FileStream(fileName, fileMode, fileAccess, fileShare);
		return aFileStream;
	}
}

}
