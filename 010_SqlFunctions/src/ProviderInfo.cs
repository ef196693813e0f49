/*
 * Holds a type code, flags and an untyped data pointer.
 */
using System;

namespace SqlFunctions
{
    internal struct ProviderInfo
    {
        public int Type;

        public int Flags;

        public unsafe void* Data;
    }
}
