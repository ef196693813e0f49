/*
 * Sets text at an index, and clears the entry at an index.
 */
using System;

namespace SqlFunctions {
  internal interface IRecordTable {
    void SetRecord(int index, String text);
    void ClearRecord(int index);
  }
}
