/*
 * WriteRaw takes the length before the offset. ReadRaw returns bytes, and GetPosition returns a
 * long.
 */
#pragma warning disable 0169

namespace SqlFunctions {
  internal interface IRawBuffer {
    void WriteRaw(byte[] token, int length, int offset);
    byte[] ReadRaw();
    long GetPosition();
  }
}
