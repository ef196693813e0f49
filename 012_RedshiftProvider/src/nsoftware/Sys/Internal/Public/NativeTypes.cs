/*
 * Declares managed mirrors of Win32 CryptoAPI certificate and message structures, together with
 * RAS-prefixed enums, structs and a callback delegate, for use with native calls. C# lays structs
 * out sequentially by default, so field order and types fix the memory layout. Reordering, adding
 * or retyping a field changes what native code reads. CERT_CONTEXT points to CERT_INFO, which
 * embeds the blob, algorithm, key and time structs and points to CERT_EXTENSION entries. Pointer
 * fields are raw and not tracked by the garbage collector, so the memory they address must outlive
 * every use of the struct.
 */
using System;
using System.ComponentModel;
#pragma warning disable 1418

namespace nsoftware.Sys.Internal.Public
{
  [EditorBrowsable(EditorBrowsableState.Never)]
  internal struct CERT_CHAIN_POLICY_STATUS
  {
    /// <summary>
    /// The caller sets cbSize to this struct's own byte size before passing it to native code.
    /// </summary>
    public int cbSize;
    public uint dwError;
    public uint lChainIndex;
    public uint lElementIndex;
    public unsafe void* pvExtraPolicyStatus;
  }

  internal struct CERT_CONTEXT
  {
    public int dwCertEncodingType;
    /// <summary>
    /// pbCertEncoded addresses cbCertEncoded bytes of encoded certificate, and pCertInfo points to
    /// the decoded CERT_INFO.
    /// </summary>
    public unsafe byte* pbCertEncoded;
    public uint cbCertEncoded;
    public unsafe CERT_INFO* pCertInfo;
    public unsafe void* hCertStore;
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  internal struct CERT_INFO
  {
    public uint dwVersion;
    public CRYPT_BLOB SerialNumber;
    public CRYPT_ALGORITHM_IDENTIFIER SignatureAlgorithm;
    public CRYPT_BLOB Issuer;
    public MYFILETIME NotBefore;
    public MYFILETIME NotAfter;
    public CRYPT_BLOB Subject;
    public CERT_PUBLIC_KEY_INFO SubjectPublicKeyInfo;
    public CRYPT_BIT_BLOB IssuerUniqueId;
    public CRYPT_BIT_BLOB SubjectUniqueId;
    /// <summary>
    /// cExtension counts the entries at rgExtension, so rgExtension[i] is valid only for i below
    /// cExtension. When cExtension is 0, the pointer must not be read.
    /// </summary>
    public uint cExtension;
    public unsafe CERT_EXTENSION* rgExtension;
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  internal struct CERT_PUBLIC_KEY_INFO
  {
    public CRYPT_ALGORITHM_IDENTIFIER Algorithm;
    public CRYPT_BIT_BLOB PublicKey;
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  internal struct CERT_REQUEST_INFO
  {
    public int dwVersion;
    public CRYPT_BLOB Subject;
    public CERT_PUBLIC_KEY_INFO SubjectPublicKeyInfo;
    public int cAttribute;
    public unsafe void* rgAttribute;
  }

  internal struct CERT_TRUST_STATUS
  {
    public int dwErrorStatus;
    public int dwInfoStatus;
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  internal struct CRYPT_ALGORITHM_IDENTIFIER
  {
    public unsafe byte* pszObjId;
    public CRYPT_BLOB Parameters;
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  internal struct CRYPT_BIT_BLOB
  {
    /// <summary>
    /// The bit length is cbData*8 - cUnusedBits, so 3 bytes with 4 unused bits hold 20 bits.
    /// </summary>
    public int cbData;
    public unsafe byte* pbData;
    public int cUnusedBits;
  }

  /// <summary>
  /// pbData is an IntPtr, so this struct needs no unsafe context. On 64-bit, 4 padding bytes follow
  /// cbData, making the struct 16 bytes there and 8 on 32-bit.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  internal struct CRYPT_BLOB
  {
    public int cbData;
    public IntPtr pbData;
  }

  /// <summary>
  /// Each count field pairs with the pointer after it: cMsgCert with rgpMsgCert, cMsgCrl with
  /// rgpMsgCrl, and likewise for both attribute lists. rgpMsgCert is an array of CERT_CONTEXT
  /// pointers, hence the double indirection.
  /// </summary>
  internal struct CRYPT_SIGN_MESSAGE_PARA
  {
    public int cbSize;
    public int dwMsgEncodingType;
    public unsafe CERT_CONTEXT* pSigningCert;
    public CRYPT_ALGORITHM_IDENTIFIER HashAlgorithm;
    public unsafe void* pvHashAuxInfo;
    public int cMsgCert;
    public unsafe CERT_CONTEXT** rgpMsgCert;
    public int cMsgCrl;
    public unsafe void** rgpMsgCrl;
    public int cAuthAttr;
    public unsafe void* rgAuthAttr;
    public int cUnauthAttr;
    public unsafe void* rgUnauthAttr;
    public int dwFlags;
    public int dwInnerContentType;
  }

  internal struct CRYPT_VERIFY_MESSAGE_PARA
  {
    public int cbSize;
    public int dwMsgAndCertEncodingType;
    public IntPtr hCryptProv;
    /// <summary>
    /// This managed delegate is marshaled as a function pointer, so it must stay referenced while
    /// native code may call it, or the garbage collector can reclaim it.
    /// </summary>
    public SystemCrypto.CryptGetSignerCertificateCallbackDelegate pfnGetSignerCertificate;
    public IntPtr pvGetArg;
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  internal enum EncryptionTypes : int
  {
    ET_None = 0,
    ET_Require = 1,
    ET_RequireMax = 2,
    ET_Optional = 3,
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  internal enum EntryFramingProtocols : int
  {
    RASFP_Ppp = 1,
    RASFP_Slip = 2,
    RASFP_Ras = 4,
  }

  /// <summary>
  /// Each option is a distinct power of two from 1 to 65536, so a set of options is their bitwise
  /// OR; RASEO_SpecificIpAddr | RASEO_SpecificNameServers is 6. Without a Flags attribute, ToString
  /// prints such combinations as numbers.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  internal enum EntryOptions : int
  {
    RASEO_UseCountryAndAreaCodes = 1,
    RASEO_SpecificIpAddr = 2,
    RASEO_SpecificNameServers = 4,
    RASEO_IpHeaderCompression = 8,
    RASEO_RemoteDefaultGateway = 16,
    RASEO_DisableLcpExtensions = 32,
    RASEO_TerminalBeforeDial = 64,
    RASEO_TerminalAfterDial = 128,
    RASEO_ModemLights = 256,
    RASEO_SwCompression = 512,
    RASEO_RequireEncryptedPw = 1024,
    RASEO_RequireMsEncryptedPw = 2048,
    RASEO_RequireDataEncryption = 4096,
    RASEO_NetworkLogon = 8192,
    RASEO_UseLogonCredentials = 16384,
    RASEO_PromoteAlternates = 32768,
    RASEO_SecureLocalFiles = 65536,
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  internal enum EntryProtocols : int
  {
    RASNP_NetBEUI = 1,
    RASNP_Ipx = 2,
    RASNP_Ip = 4,
  }

  /// <summary>
  /// These are plain values from 1 to 4, not flags, so 3 means RASET_Direct, not 1 combined with 2.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  internal enum EntryTypes : int
  {
    RASET_Phone = 1,
    RASET_Vpn = 2,
    RASET_Direct = 3,
    RASET_Internet = 4,
  }

  /// <summary>
  /// The fields take 4 + 2 + 2 + 8 bytes, 16 in all, with the last eight bytes held as separate
  /// fields in GUIDData.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  internal struct GUID
  {
    public int Data1;
    public short Data2;
    public short Data3;
    public GUIDData Data8;
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  internal struct GUIDData
  {
    public byte head;
    public byte byte1;
    public byte byte2;
    public byte byte3;
    public byte byte4;
    public byte byte5;
    public byte byte6;
    public byte byte7;
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  internal struct LUID
  {
    /// <summary>
    /// Both halves are private, so other code can only copy the struct as an opaque 8-byte value.
    /// </summary>
    private int LowPart;
    private int HighPart;
  }

  /// <summary>
  /// The full value is ((ulong)dwHighDateTime &lt;&lt; 32) | dwLowDateTime, so high 1 and low 0
  /// give 4294967296.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  internal struct MYFILETIME
  {
    public uint dwLowDateTime;
    public uint dwHighDateTime;
  }

  /// <summary>
  /// Seven ints come before the two IntPtr fields, so the struct is 36 bytes on 32-bit and 48 on
  /// 64-bit, after 4 padding bytes. dwSize must match the size for the running process.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  internal struct MY_RASDIALDLG
  {
    public int dwSize;
    public int hwndOwnder;
    public int dwFlags;
    public int xDlg;
    public int yDlg;
    public int dwSubEntry;
    public int dwError;
    public IntPtr reserved1;
    public IntPtr reserved2;
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  internal enum NodeTypes : int
  {
    BROADCAST_NODETYPE = 1,
    PEER_TO_PEER_NODETYPE = 2,
    MIXED_NODETYPE = 4,
    HYBRID_NODETYPE = 8,
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  internal enum RASCONNSTATE : int
  {
    RASCS_OpenPort = 0,
    RASCS_PortOpened = 1,
    RASCS_ConnectDevice = 2,
    RASCS_DeviceConnected = 3,
    RASCS_AllDevicesConnected = 4,
    RASCS_Authenticate = 5,
    RASCS_AuthNotify = 6,
    RASCS_AuthRetry = 7,
    RASCS_AuthCallback = 8,
    RASCS_AuthChangePassword = 9,
    RASCS_AuthProject = 10,
    RASCS_AuthLinkSpeed = 11,
    RASCS_AuthAck = 12,
    RASCS_ReAuthenticate = 13,
    RASCS_Authenticated = 14,
    RASCS_PrepareForCallback = 15,
    RASCS_WaitForModemReset = 16,
    RASCS_WaitForCallback = 17,
    RASCS_Projected = 18,
    RASCS_StartAuthentication = 19,
    RASCS_CallbackComplete = 20,
    RASCS_LogonNetwork = 21,
    RASCS_SubEntryConnected = 22,
    RASCS_SubEntryDisconnected = 23,
    RASCS_Interactive = 4096,
    RASCS_RetryAuthentication = 4097,
    RASCS_CallbackSetByCaller = 4098,
    RASCS_PasswordExpired = 4099,
    RASCS_Connected = 8192,
    RASCS_Disconnected = 8193,
    /// <summary>
    /// RASCS_PAUSED shares 4096 with RASCS_Interactive, and RASCS_DONE shares 8192 with
    /// RASCS_Connected. Comparing against these two names groups states 4096 to 4099 and 8192 to
    /// 8193. Enum.ToString may return either name of a shared value, and a switch cannot list both
    /// names as cases.
    /// </summary>
    RASCS_PAUSED = 4096,
    RASCS_DONE = 8192,
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  internal enum RASCREDMASK : int
  {
    RASCM_UserName = 1,
    RASCM_Password = 2,
    RASCM_Domain = 4,
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  internal struct RASIPADDR
  {
    public byte FirstOctet;
    public byte SecondOctet;
    public byte ThirdOctet;
    public byte FourthOctet;
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  internal enum RASNOTIFICATION : int
  {
    RASCN_Connection = 1,
    RASCN_Disconnection = 2,
    RASCN_BandwidthAdded = 4,
    RASCN_BandwidthRemoved = 8,
    /// <summary>
    /// RASCN_All is 1 | 2 | 4 | 8, which equals 15, the OR of the other four values.
    /// </summary>
    RASCN_All = 15,
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  internal enum RDEOptions : int
  {
    RDEOPT_UsePrefixSuffix = 1,
    RDEOPT_PausedStates = 2,
    RDEOPT_IgnoreModemSpeaker = 4,
    RDEOPT_SetModemSpeaker = 8,
    RDEOPT_IgnoreSoftwareCompression = 16,
    RDEOPT_SetSoftwareCompression = 32,
    RDEOPT_DisableConnectedUI = 64,
    RDEOPT_DisableReconnectUI = 128,
    RDEOPT_DisableReconnect = 256,
    RDEOPT_NoUser = 512,
    RDEOPT_PauseOnScript = 1024,
    RDEOPT_Router = 2048,
    RDEOPT_CustomDial = 4096,
    RDEOPT_UseCustomScripting = 8192,
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  internal struct RSAPUBKEY
  {
    /// <summary>
    /// Three ints make 12 bytes; bitlen holds the key length in bits and pubexp the public
    /// exponent.
    /// </summary>
    public int magic;
    public int bitlen;
    public int pubexp;
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  internal delegate void RasDialFunc(int unMsg, int rasconnstate, int dwError);

  [EditorBrowsable(EditorBrowsableState.Never)]
  internal struct RasStats
  {
    /// <summary>
    /// dwSize must hold this struct's size: 15 ints, or 60 bytes.
    /// </summary>
    public int dwSize;
    public int dwBytesXmited;
    public int dwBytesRcved;
    public int dwFramesXmited;
    public int dwFramesRcved;
    public int dwCrcErr;
    public int dwTimeoutErr;
    public int dwAlignmentErr;
    public int dwHardwareOverrunErr;
    public int dwFramingErr;
    public int dwBufferOverrunErr;
    public int dwCompressionRatioIn;
    public int dwCompressionRatioOut;
    public int dwBps;
    public int dwConnectDuration;
  }
}
