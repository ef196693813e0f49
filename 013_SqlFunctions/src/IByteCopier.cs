/*
 * A single Copy method that takes a byte array and two integers.
 */
#pragma warning disable 0169
namespace SqlFunctions {
  internal interface IByteCopier {
    void Copy(byte[] jValue, int off, int jValue1);
  }
}
