/*
 * A single Report that takes an integer code and text.
 */
using System;

namespace SqlFunctions {
  internal interface IStreamWritable {
    void Report(int code, String text);
  }
}
