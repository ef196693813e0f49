/*
 * Declares byte-writing contracts: a lockable writer aimed at an IZipEntry, and a sink with begin
 * and end calls and text writes. It also declares channel types built from key and hash bases that
 * open BigInteger or EcPoint values, a crypto transform with byte input and output accessors, and
 * raw write sinks.
 */
using nsoftware.Sys.Internal.Public;
using SqlFunctions;
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Net.Sockets;
using System.Security;

namespace SqlFunctions
{
    /// <summary>
    /// Lock and Unlock are separate calls, and nothing in the contract ties an Unlock to its
    /// matching Lock.
    /// </summary>
    internal interface IWriter
    {
        void SetMode(int mode);

        void SetFlag(bool flag);

        void SetTarget(IZipEntry entry);

        void Rewind();

        void SetEnd(bool end);

        void WriteSpan(byte[] buffer, int offset, int count);

        void SetPosition(int position);

        void Lock();

        void Unlock();

        void SetLabel(string label);

        void SetLength(long length);
    }

    internal interface IZipSink
    {
        void SetQuoted(bool quoted);

        void WriteRaw(byte[] buffer, int offset, int count);

        void SetIndent(int indent);

        void BeginWrite();

        void EndWrite();

        void WriteText(string text);

        /// <summary>
        /// TryWriteText reports success as a bool, while WriteText returns nothing.
        /// </summary>
        bool TryWriteText(string text);

        void Abort();

        bool IsDone();
    }

    internal interface IResponseChannel : IStreamProvider, AsymmetricKey, IHashable
    {
        BigInteger OpenResponse();
    }

    internal interface IRecordChannel : IStreamProvider, IPublicKey, IHashable
    {
        BigInteger OpenRecord();
    }

    internal interface IOutputProvider
    {
        EcDomainParameters GetOutput();
    }

    /// <summary>
    /// OpenRequest returns an EcPoint rather than a BigInteger, and the inherited IOutputProvider
    /// supplies EcDomainParameters beside it.
    /// </summary>
    internal interface IRequestChannel : IPublicKey, IHashable, IOutputProvider
    {
        EcPoint OpenRequest();
    }

    internal interface ISessionChannel : AsymmetricKey, IHashable, IOutputProvider
    {
        BigInteger OpenSession();
    }

    /// <summary>
    /// Extends ICryptoTransform and IDisposable, so implementers supply TransformBlock,
    /// TransformFinalBlock and the block-size properties, and holders are expected to dispose it.
    /// </summary>
    internal interface IAeadTransform : ICryptoTransform, IDisposable
    {
        byte[] GetOutputBytes();

        void SetInputBytes(byte[] input);
    }

    internal interface IValueSink2 : IResultHandler, IBinaryWriter
    {
        void SetPair(string name, string value);
    }

    internal interface IRawWriteSink
    {
        void WriteChunk(byte[] buffer, int offset, int count);
    }

    internal interface IRawWriter
    {
        void WriteBytes(byte[] buffer, int offset, int count);
    }
}
