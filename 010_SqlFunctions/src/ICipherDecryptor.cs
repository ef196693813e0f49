/*
 * Disposable ICryptoTransform that also exposes a byte-array tag which can be read and set.
 */
using System;
using System.Security.Cryptography;
namespace SqlFunctions
{
    internal interface ICipherDecryptor : ICryptoTransform, IDisposable
    {
        byte[] GetTag();
        void SetTag(byte[] tag);
    }
}
