/*
 * A struct with unmanaged fields: size and flags, an nint handle, an algorithm identifier, a raw
 * parameter pointer with its length, and a reserved int.
 */
using System;
using nsoftware.Sys.Internal.Public;

#pragma warning disable 0169

namespace SqlFunctions {
  internal struct NativeAlgorithm {
    internal int Size;
    internal int Flags;
    internal nint Handle;
    internal CRYPT_ALGORITHM_IDENTIFIER Algorithm;
    internal unsafe void* Parameters;
    internal int ParameterLength;
    internal int Reserved;
  }
}
