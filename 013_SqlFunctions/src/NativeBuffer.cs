/*
 * A count, and a pointer to an array of unmanaged sbyte pointers.
 */
#pragma warning disable 0169

namespace SqlFunctions {
  internal struct NativeBuffer {
    public uint Count;
    public unsafe sbyte** Items;
  }
}
