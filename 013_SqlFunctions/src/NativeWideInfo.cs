/*
 * Each string field is marshaled as LPWStr, so it is passed as a pointer to a null-terminated
 * UTF-16 string. The struct also carries flags, a Guid id and options.
 */
using System;
using System.Runtime.InteropServices;

#pragma warning disable 0169

namespace SqlFunctions {
  internal struct NativeWideInfo {
    [MarshalAs(UnmanagedType.LPWStr)] public string Name;
    [MarshalAs(UnmanagedType.LPWStr)] public string Description;
    public uint Flags;
    public Guid Id;
    [MarshalAs(UnmanagedType.LPWStr)] public string Path;
    [MarshalAs(UnmanagedType.LPWStr)] public string Comment;
    public uint Options;
    [MarshalAs(UnmanagedType.LPWStr)] public string Version;
    [MarshalAs(UnmanagedType.LPWStr)] public string Extra;
  }
}
