/*
 * Three unmanaged char pointers, each followed by its own length field, and a flags int.
 */
using System;


#pragma warning disable 0169
namespace SqlFunctions {
      internal struct NativeCharBuffer {
          public unsafe char* First;
          public int FirstLength;
          public unsafe char* Second;
          public int SecondLength;
          public unsafe char* Third;
          public int ThirdLength;
          public int Flags;
      }
}
