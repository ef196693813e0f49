/*
 * Holds two native-sized integers side by side.
 */
using System;

namespace SqlFunctions
{
    internal struct IntPtrPair
    {
        public nint First;

        public nint Second;
    }

}
