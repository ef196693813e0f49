/*
 * Stream and file operations whose first argument is always named schemaName. They open for
 * reading or writing with a create-new flag, move and delete files, create directories, read text,
 * and return a long size.
 */
using System.IO;

using EvdeFen.Sql;

namespace SqlFunctions {
  internal interface IFileSystem {
    Stream OpenWrite(string schemaName, string blobPath, bool isCreateNew);
    Stream OpenRead(string schemaName, string blobPath, bool isCreateNew);
    void MoveFile(string schemaName, string blobPath);
    void DeleteFile(string schemaName);
    void CreateDirectory(string schemaName);
    string ReadAllText(string schemaName);
    long GetFileSize(string schemaName);
  }
}
