/*
 * Disposable ICryptoTransform with a readable and settable byte-array tag; it has the same shape
 * as ICipherDecryptor.
 */
using System;
using System.Security.Cryptography;
namespace SqlFunctions
{
    internal interface ICipherTransform : ICryptoTransform, IDisposable
    {
        byte[] GetTag();
        void SetTag(byte[] tag);
    }
}
