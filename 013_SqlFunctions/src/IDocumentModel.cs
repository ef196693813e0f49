/*
 * A document that exposes its name, path and read-only state, a config reader, a buffer writer, a
 * string map, and values by key.
 */
namespace SqlFunctions {
  internal interface IDocumentModel {
    string GetName();
    IConfigReader GetConfig();
    IBufferWriter GetBuffer();
    IStringMap GetMap();
    string GetPath();
    bool IsReadOnly();
    bool HasKey(string key);
    string GetValue(string key);
  }
}
