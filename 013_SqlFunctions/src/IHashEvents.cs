/*
 * Write takes indexed text. WriteLong takes a long with an index.
 */
using System;

#pragma warning disable 0169

namespace SqlFunctions {
  internal interface IHashEvents {
    void Write(int index, String text);
    void WriteLong(long value, int index);
  }
}
