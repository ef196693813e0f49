/*
 * A flags word with an embedded string array of values.
 */
namespace MongoDbProvider;

using System;

internal struct CryptAttribute
{
    public uint Flags;

    public CryptStringArray Values;
}
