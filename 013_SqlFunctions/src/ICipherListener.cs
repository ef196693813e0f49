/*
 * A notice callback for indexed text, and WriteLong for a long with an index.
 */
#pragma warning disable 0169

namespace SqlFunctions {
  internal interface ICipherListener {
    void OnCipherNotice(int index, string value);
    void WriteLong(long lvalue, int index);
  }
}
