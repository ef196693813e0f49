/*
 * IFileSystem extended with copy, listing, existence checks, path joining, directory names,
 * renames and folder operations that take a parent path and a name.
 */
namespace SqlFunctions
{
	internal interface IStorageFileSystem : IFileSystem
	{
		void Copy(string source, string target, string mode);

		void CreateFolder(string parent, string name);

		void DeleteFolder(string parent, string name);

		/// <summary>
		/// Filters with pattern and mode strings and returns FileEntry records.
		/// </summary>
		FileEntry[] ListFiles(string path, string pattern, string mode);

		bool Exists(string path, string name);

		string CombinePath(string path, string name);

		string GetDirectoryName(string path);

		void Rename(string path, string oldName, string newName);
	}
}
