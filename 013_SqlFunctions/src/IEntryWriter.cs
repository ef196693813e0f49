/*
 * Init by index, plus indexed writes of text, with or without a byte array.
 */
using System;

namespace SqlFunctions {
  internal interface IEntryWriter {
    void Init(int index);
    void WriteEntry(int index, String text);
    void WriteData(int index, String text, byte[] data);
  }
}
