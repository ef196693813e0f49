/*
 * Four processing members for header, body, trailer and final, each taking a byte range and a
 * flag, plus a Mark that takes a label.
 */
using System;

namespace SqlFunctions {
  internal interface ISignerProvider {
    void ProcessHeader(byte[] header, int off, int count, bool jValue);
    void ProcessBody(byte[] header, int off, int count, bool jValue);
    void ProcessTrailer(byte[] header, int off, int count, bool jValue);
    void ProcessFinal(byte[] header, int off, int count, bool jValue);
    void Mark(String label);
  }
}
