/*
 * Wraps a single nint handle.
 */
using System;

using nsoftware.Sys.Internal.Public;

#pragma warning disable 0169
namespace SqlFunctions {
  internal struct NativeHandle {
    public nint Handle;
  }
}
