/*
 * Declares sequential-layout structs for native interop, covering time, SSPI security buffers and
 * context attributes, Schannel alert tokens, channel bindings, RSA key parts, dial-up statistics,
 * service entries and ICMP echo replies. IConfigStore follows: a large contract of get/set
 * settings with open, write, commit and cancel calls. LayoutKind.Sequential keeps fields in
 * declared order for marshalling, so reordering or inserting fields changes the native layout.
 * EditorBrowsable(Never) hides the structs from IntelliSense.
 */
using SqlFunctions;
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace nsoftware.Sys.Internal.Public
{
    /// <summary>
    /// Eight 16-bit fields in Win32 SYSTEMTIME order; wMonth runs from 1 to 12, and wDayOfWeek
    /// counts from 0 for Sunday.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal struct SYSTEMTIME
    {
        public short wYear;
        public short wMonth;
        public short wDayOfWeek;
        public short wDay;
        public short wHour;
        public short wMinute;
        public short wSecond;
        public short wMilliseconds;
    }
    
    /// <summary>
    /// cbBuffer is the byte count at pvBuffer and BufferType tags the buffer's role. pvBuffer is a
    /// raw pointer, so the struct needs unsafe code, and the memory it points to must stay fixed
    /// while native code uses it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    unsafe internal struct SecBuffer
    {
        public Int32 cbBuffer;
        public UInt32 BufferType;
        public Byte* pvBuffer;
    }
    
    /// <summary>
    /// pBuffers points at a contiguous array of cBuffers SecBuffer entries.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    unsafe internal struct SecBufferDesc
    {
        public UInt32 ulVersion;
        public UInt32 cBuffers;
        public SecBuffer* pBuffers;
    }
    
    /// <summary>
    /// Stream encryption sizes: each message is framed by cbHeader bytes before it and cbTrailer
    /// bytes after it, and its body may not exceed cbMaximumMessage.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal struct SecPkgContext_StreamSizes
    {
        public Int32 cbHeader;
        public Int32 cbTrailer;
        public Int32 cbMaximumMessage;
        public Int32 cBuffers;
        public Int32 cbBlockSize;
    }
    
    /// <summary>
    /// Three 32-bit values handed to Schannel to describe an alert; their meaning is defined by the
    /// native API.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal struct SCHANNEL_ALERT_TOKEN
    {
        public uint dwTokenType;
        public uint dwAlertType;
        public uint dwAlertNumber;
    }
    
    /// <summary>
    /// Under sequential layout each UInt16 is followed by two padding bytes so the next UInt32
    /// starts on a 4-byte boundary, which makes the struct 4+4+4+4+4+4+4 = 28 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal struct SecPkgContext_ConnectionInfo
    {
        public UInt32 dwProtocol;
        public UInt16 aiCipher;
        public UInt32 dwCipherStrength;
        public UInt16 aiHash;
        public UInt32 dwHashStrength;
        public UInt16 aiExch;
        public UInt32 dwExchStrength;
    }
    
    /// <summary>
    /// Each offset is a byte offset from the start of this struct to the initiator, acceptor or
    /// application data that follows it in the same block, and each length is that part's size.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    unsafe internal struct SEC_CHANNEL_BINDINGS
    {
        public UInt32 dwInitiatorAddrType;
        public UInt32 cbInitiatorLength;
        public UInt32 dwInitiatorOffset;
        public UInt32 dwAcceptorAddrType;
        public UInt32 cbAcceptorLength;
        public UInt32 dwAcceptorOffset;
        public UInt32 cbApplicationDataLength;
        public UInt32 dwApplicationDataOffset;
    }
    
    /// <summary>
    /// Bindings points to a SEC_CHANNEL_BINDINGS block, and BindingsLength is that block's byte
    /// size, including the data after the header.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    unsafe internal struct SecPkgContext_Bindings
    {
        public UInt32 BindingsLength;
        public SEC_CHANNEL_BINDINGS* Bindings;
    }
    
    /// <summary>
    /// Fields hold RSA components: e, n = p·q, p, q, d mod (p−1), d mod (q−1), q⁻¹ mod p, and d.
    /// For example, p=61 and q=53 give n=3233, and with e=17 and d=2753 the fields are
    /// exponent1=53, exponent2=49 and coefficient=38.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal struct RsaKey
    {
        public UInt32 publicExponent;
        public byte[] modulus;
        public byte[] prime1;
        public byte[] prime2;
        public byte[] exponent1;
        public byte[] exponent2;
        public byte[] coefficient;
        public byte[] privateExponent;
    }
    
    /// <summary>
    /// Counters for a RAS connection. The native API expects dwSize to hold the struct's byte size
    /// before it fills the struct; 15 four-byte fields make 60.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal struct RasStats
    {
        public Int32 dwSize;
        public Int32 dwBytesXmited;
        public Int32 dwBytesRcved;
        public Int32 dwFramesXmited;
        public Int32 dwFramesRcved;
        public Int32 dwCrcErr;
        public Int32 dwTimeoutErr;
        public Int32 dwAlignmentErr;
        public Int32 dwHardwareOverrunErr;
        public Int32 dwFramingErr;
        public Int32 dwBufferOverrunErr;
        public Int32 dwCompressionRatioIn;
        public Int32 dwCompressionRatioOut;
        public Int32 dwBps;
        public Int32 dwConnectDuration;
    }
    
    /// <summary>
    /// A Winsock service entry; the servent port is in network byte order, so convert it with
    /// IPAddress.NetworkToHostOrder before using it as a number.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal struct servent
    {
        public string name;
        public int aliases;
        public Int16 port;
        public string protocol;
    }
    
    /// <summary>
    /// OptionsData is a native pointer to OptionsSize bytes of IP options.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal struct ip_option_information
    {
        public Byte Ttl;
        public Byte Tos;
        public Byte Flags;
        public Byte OptionsSize;
        public IntPtr OptionsData;
    }
    
    /// <summary>
    /// One ICMP echo reply: Address is an IPv4 address packed into an Int32 and RoundTripTime is in
    /// milliseconds. Data points into the native reply buffer, so it is valid only while that
    /// buffer lives. Options is embedded inline and so shifts the offsets of everything after it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal struct icmp_echo_reply
    {
        public Int32 Address;
        public Int32 Status;
        public Int32 RoundTripTime;
        public Int16 DataSize;
        public Int16 Reserved;
        public IntPtr Data;
        public ip_option_information Options;
    }
}

namespace SqlFunctions
{
    /// <summary>
    /// Mostly paired Get/Set members for connection settings, though GetUseSsl has no setter. Open,
    /// Start, Configure, Commit and Cancel are lifecycle calls, and the contract does not state
    /// their required order.
    /// </summary>
    internal interface IConfigStore
    {
        object GetValue();

        void SetValue(object value);

        string GetName();

        void SetName(string name);

        int GetPort();

        void SetPort(int port);

        string GetHost();

        void SetHost(string host);

        int GetTimeout();

        void SetTimeout(int timeout);

        bool GetUseSsl();

        bool GetEnabled();

        void SetEnabled(bool enabled);

        bool GetVerbose();

        void SetVerbose(bool verbose);

        long GetSize();

        void SetSize(long size);

        bool GetActive();

        void SetActive(bool active);

        bool GetStrict();

        void SetStrict(bool strict);

        bool GetSecure();

        void SetSecure(bool secure);

        int GetRetries();

        void SetRetries(int retries);

        bool GetCompressed();

        void SetCompressed(bool compressed);

        int GetBufferSize();

        void SetBufferSize(int size);

        bool GetKeepAlive();

        void SetKeepAlive(bool keepAlive);

        bool GetLogging();

        void SetLogging(bool logging);

        int GetMaxConnections();

        void SetMaxConnections(int maxConnections);

        bool GetAllowRedirect();

        void SetAllowRedirect(bool allowRedirect);

        bool GetCache();

        void SetCache(bool cache);

        bool GetProxy();

        void SetProxy(bool proxy);

        int GetPriority();

        void SetPriority(int priority);

        int GetLevel();

        void SetLevel(int level);

        int GetWindow();

        void SetWindow(int window);

        int GetChunkSize();

        void SetChunkSize(int chunkSize);

        byte[] GetKey();

        void SetKey(byte[] key);
      
        int GetOffset();

        void SetOffset(int offset);

        bool GetReady();
      
        void SetReady(bool ready);

        bool GetClosed();

        void SetClosed(bool closed);

        bool GetAppend();

        void SetAppend(bool append);

        bool GetOverwrite();

        void SetOverwrite(bool overwrite);

        bool GetDirty();

        void SetDirty(bool dirty);
      
        void Open();

        void Start(bool restart);

        void Configure(bool first, bool second);

        void WriteKey(byte[] key);

        void WriteData(byte[] buffer, int offset, int count);
      
        void WriteFrame(byte[] buffer, int offset, int count, int type);
      
        int GetCount();

        void ReadInto(byte[] buffer);

        void Clear();

        /// <summary>
        /// SetPipeline and GetPipeline attach this store to an IPipeline and read it back.
        /// </summary>
        void SetPipeline(IPipeline pipeline);

        IPipeline GetPipeline();

        void Commit();

        /// <summary>
        /// The callback, the error handler and the completion handler all take an
        /// ExceptionFormatter.
        /// </summary>
        void SetCallback(ExceptionFormatter callback);

        void SetErrorHandler(ExceptionFormatter handler);

        void WriteFlagged(byte[] buffer, bool flag);

        void SetCompletion(ExceptionFormatter completion);

        void Cancel();

        void WriteIndexed(int index, byte[] buffer);
    }
}
