/*
 * Extends the standard ICryptoTransform with a getter and setter for a byte buffer.
 */
using System.Security.Cryptography;

#pragma warning disable 0169

namespace SqlFunctions {
  internal interface ICryptoBlockFilter : ICryptoTransform {
    byte[] GetBuffer();
    void SetBuffer(byte[] value);
  }
}
