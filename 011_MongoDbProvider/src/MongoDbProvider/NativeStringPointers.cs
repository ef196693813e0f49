/*
 * Three UTF-16 char pointers (buffer, cursor and tail) with integer length, count, size and
 * capacity fields.
 */
using nsoftware.Sys.Internal.Public;
using System;

namespace MongoDbProvider;

internal struct NativeStringPointers
{
    public unsafe char* Buffer;

    public int Length;

    public unsafe char* Cursor;

    public int Count;

    public unsafe char* Tail;

    public int Size;

    public int Capacity;
}
