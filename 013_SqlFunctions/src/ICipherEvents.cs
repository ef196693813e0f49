/*
 * Put takes indexed text. PutLong takes a long together with an index.
 */
using System;

namespace SqlFunctions {
  internal interface ICipherEvents {
    void Put(int index, String text);
    void PutLong(long value, int index);
  }
}
