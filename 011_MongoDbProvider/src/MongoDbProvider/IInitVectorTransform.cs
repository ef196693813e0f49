/*
 * A crypto transform whose initialization vector can be read and replaced; it is also disposable.
 */
using System;
using System.Data.CData.MongoDB;
using System.Security.Cryptography;

namespace MongoDbProvider;

internal interface IInitVectorTransform : ICryptoTransform, IDisposable
{
    byte[] GetIV();

    void SetIV(byte[] aData);
}
