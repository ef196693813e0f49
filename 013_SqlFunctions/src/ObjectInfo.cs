/*
 * Result of name resolution: name, directory, file path, script text, source flag.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
  internal class ObjectInfo {
    public string Name;
    public string Directory;
    public string FilePath;
    public string Message;
    public int Source;
  }
}
