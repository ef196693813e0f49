/*
 * Wraps a single native handle in a struct of its own.
 */
using System;

namespace SqlFunctions
{
    internal struct HandleRef
    {
        public IntPtr Handle;
    }

}
