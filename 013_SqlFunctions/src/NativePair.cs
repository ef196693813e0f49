/*
 * Two nint values named First and Second.
 */
using System;

#pragma warning disable 0169

namespace SqlFunctions {
  internal struct NativePair {
    public nint First;
    public nint Second;
  }
}
