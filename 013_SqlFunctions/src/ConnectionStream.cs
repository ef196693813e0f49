/*
 * Buffer writes with a name and an integer, status reports, and a Close call.
 */
using System;

#pragma warning disable 0169

namespace SqlFunctions {
  internal interface ConnectionStream {
    void Write(byte[] buf, String name, int j);
    void Report(int code, String text);
    void Close();
  }
}
