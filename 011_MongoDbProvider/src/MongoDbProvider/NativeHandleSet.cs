/*
 * Kind, index and flag fields, with a pointer to an array of pointers.
 */
using System;

namespace MongoDbProvider;

internal struct NativeHandleSet
{
    internal int Kind;

    internal int Index;

    internal int Flag;

    internal unsafe void** Pointers;
}
