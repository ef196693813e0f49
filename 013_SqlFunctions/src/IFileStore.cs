/*
 * Extends IFileSystem with schema-keyed operations: an existence check under a base path, saving
 * and loading a schema or table at a file path, mapping a file under a root directory, resolving
 * paths, and a Query that returns an MTX array.
 */
using System;

using EvdeFen.Sql;

namespace SqlFunctions {
  internal interface IFileStore : IFileSystem {
    bool Exists(String schemaName, String basePath);
    void SaveSchema(string schemaName, string jsonFilePath);
    void LoadSchema(string schemaName, string jsonFilePath);
    void SaveTable(string schemaName, string tableName, string jsonFilePath);
    MTX[] Query(string schemaName, String name, String location);
    void MapFile(string schemaName, string jsonMapRootDirectory, string filepath);
    string GetPath(string schemaName);
    string ResolveFilePath(string schemaName, string file);
  }
}
