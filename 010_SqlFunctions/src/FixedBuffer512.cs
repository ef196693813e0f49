/*
 * Forces a 512-byte sequential layout: the pointers, counters, handle and options sit at the start
 * and the rest is padding.
 */
using System.Runtime.InteropServices;

namespace SqlFunctions
{
    [StructLayout(LayoutKind.Sequential, Size=512)]
    internal struct FixedBuffer512
    {
        public unsafe char* Name;

         public unsafe char* Value;

         public uint Length;

        public uint Capacity;

        public uint Offset;

        public unsafe void* Handle;

        public uint Options;
    }
}
