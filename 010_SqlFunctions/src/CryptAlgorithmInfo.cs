/*
 * Unsafe interop struct carrying version, flags, a handle, an external algorithm identifier and a
 * raw Data pointer sized by DataLength. The garbage collector does not track a raw pointer, so the
 * struct does not keep Data alive.
 */
using System;
namespace SqlFunctions
{
	internal struct CryptAlgorithmInfo
	{
		internal int Version;
		internal int Flags;
		internal IntPtr Handle;
		internal unsafe nsoftware.Sys.Internal.Public.CRYPT_ALGORITHM_IDENTIFIER Algorithm;
		internal unsafe void* Data;
		internal int DataLength;
		internal int Reserved;
	}
}
