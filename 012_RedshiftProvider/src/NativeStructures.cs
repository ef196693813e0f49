/*
 * Declares value types whose fields mirror native records, so they can be laid over unmanaged
 * memory and read through pointers. Most open with a Size field and carry raw pointers: char* for
 * text, sbyte* for byte-string identifiers, and typed pointers to other records. The chain, policy
 * and store records nest through pointer-to-pointer arrays. A chain context points to element
 * pointers, and each element points to a certificate context and two name lists. Field order and
 * widths therefore have to match the native memory exactly. FileEntry stands apart as a plain
 * managed record.
 */
using System;
using System.Runtime.InteropServices;
using nsoftware.Sys.Internal.Public;

namespace RedshiftProvider
{
	/// <summary>
	/// With no StructLayout attribute these structs still get sequential layout by default, so
	/// inserting, removing or reordering a field shifts every later offset read through a pointer.
	/// </summary>
	internal struct CertChainElement
	{
		public int Size;
		public unsafe CERT_CONTEXT* CertContext;
		public CERT_TRUST_STATUS TrustStatus;
		public IntPtr RevocationInfo;
		public unsafe NameList* IssuanceUsage;
		public unsafe NameList* ApplicationUsage;
		public unsafe char* ExtendedErrorInfo;
	}

	internal struct CertChainInfo
	{
		public int Size;
		public TrustEntry RequestedUsage;
	}

	internal struct CertChainContext
	{
		public int Size;
		public CERT_TRUST_STATUS TrustStatus;
		public int ElementCount;
		/// <summary>
		/// Double pointer: an array of pointers to elements rather than an inline array of
		/// elements, so each entry needs a second dereference before its fields can be read.
		/// </summary>
		public unsafe CertChainElement** Elements;
		public unsafe void* TrustListInfo;
	}

	internal struct HandleHolder
	{
		public IntPtr Handle;
	}

	internal struct TrustEntry
	{
		public uint Type;
		/// <summary>
		/// NameList is embedded by value, so its Count and Identifiers fields sit inline right
		/// after Type instead of behind a pointer.
		/// </summary>
		public NameList Usage;
	}

	internal struct CryptBlobInfo
	{
		public int Size;
		public unsafe sbyte* ObjectId;
		public unsafe char* Name;
		public int Flags;
		public int Type;
		public CRYPT_BLOB Blob;
	}

	internal struct AlgorithmInfo
	{
		internal int Size;
		internal int Flags;
		internal IntPtr Handle;
		internal CRYPT_ALGORITHM_IDENTIFIER Algorithm;
		internal unsafe void* AuxInfo;
		internal int AttributeCount;
		internal int Reserved;
	}

	internal struct ProviderInfo
	{
		public unsafe char* Name;
		public int NameLength;
		public unsafe char* Container;
		public int ContainerLength;
		public unsafe char* Provider;
		public int ProviderType;
		public int Flags;
	}

	internal struct BlobHolder
	{
		internal unsafe byte* Data;
		internal int Length;
		internal unsafe CRYPT_BLOB* Blob;
	}

	internal struct ChainPolicyStatus
	{
		public int Size;
		public CERT_TRUST_STATUS TrustStatus;
		public int ChainCount;
		public unsafe CertChainContext** Chains;
	}

	internal struct ArrayHolder
	{
		internal int Size;
		internal int Count;
		internal int Capacity;
		internal unsafe void** Items;
	}

	internal struct StoreInfo
	{
		public uint Size;
		public uint Flags;
		public unsafe CERT_CONTEXT** Certificates;
		public unsafe void* Reserved;
		public uint StoreCount;
		public unsafe void** Stores;
		public uint KeyUsageCount;
		public unsafe uint* KeyUsage;
		public int Timeout;
		public int CacheSize;
		public int CycleModulus;
		public uint EngineFlags;
		public uint ExclusiveFlags;
		public uint RootFlags;
	}

	internal struct SizePair
	{
		internal int First;
		internal int Second;
	}

	internal struct NameList
	{
		public uint Count;
		public unsafe sbyte** Identifiers;
	}

	/// <summary>
	/// Size = 512 pads the struct to a fixed 512 bytes, far more than its fields occupy, so sizeof
	/// and any copy cover the whole block.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 512)]
	internal struct ContextBuffer512
	{
		public unsafe char* Name;
		public unsafe char* Value;
		public uint Flags;
		public uint Type;
		public uint Length;
		public unsafe void* Data;
		public uint Reserved;
	}

	internal struct TimeInfo
	{
		public int Size;
		public uint LowTime;
		public uint HighTime;
		public unsafe char* Zone;
	}

	internal struct PairInfo
	{
		public int Size;
		public int Count;
		public unsafe void* Data;
	}

	internal struct FileEntry
	{
		/// <summary>
		/// The string and Type fields are managed references, so FileEntry is not an unmanaged
		/// type: it cannot be pointed to or placed in native memory like the structs above.
		/// </summary>
		public string Name;
		public string Directory;
		public string Alias;
		public int Index;
		public Type EntryType;
		public string Description;
	}
}
