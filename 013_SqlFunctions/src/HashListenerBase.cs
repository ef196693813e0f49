/*
 * Two callbacks: one for an indexed string, one for a long paired with an index.
 */
#pragma warning disable 0169

namespace SqlFunctions {
  internal interface HashListenerBase {
    void WriteText(int index, string value);
    void OnHashCounter(long lvalue, int index);
  }
}
