/*
 * Describes one entry by name, path, size, GUID, provider, version, flags, description and tag, in
 * declaration order as a default sequential struct.
 */
using System;
using System.Runtime.InteropServices;

namespace SqlFunctions
{
    internal struct CatalogInfo2
    {
        /// <summary>
        /// Marshalled as a pointer to a null-terminated UTF-16 string, as is every other string
        /// field here; a null string becomes a null pointer.
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        public string Name;

        [MarshalAs(UnmanagedType.LPWStr)]
        public string Path;

        public uint Size;

        public Guid Id;

        [MarshalAs(UnmanagedType.LPWStr)]
        public string Provider;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string Version;
        public uint Flags;

        [MarshalAs(UnmanagedType.LPWStr)]
        public string Description;

        [MarshalAs(UnmanagedType.LPWStr)]
        public string Tag;
    }

}
