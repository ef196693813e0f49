/*
 * WriteInt takes an index and a string. WriteLong takes a long with an index.
 */
namespace SqlFunctions {
  internal interface IRsaListener {
    void WriteInt(int index, string value);
    void WriteLong(long lvalue, int index);
  }
}
