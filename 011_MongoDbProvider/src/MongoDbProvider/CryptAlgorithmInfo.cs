/*
 * Native record that pairs a CRYPT_ALGORITHM_IDENTIFIER with encoding type, length, handle,
 * parameter pointer and count fields.
 */
namespace MongoDbProvider;

using System;
using System.Runtime.CompilerServices;
using nsoftware.Sys.Internal.Public;

internal struct CryptAlgorithmInfo
{
    internal int EncodingType;

    internal int Length;

    internal nint Handle;

    internal CRYPT_ALGORITHM_IDENTIFIER Algorithm;

    internal unsafe void* Parameters;

    internal int Count;

    internal int Reserved;
}
