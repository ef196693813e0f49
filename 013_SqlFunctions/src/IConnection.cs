/*
 * A socket-style connection. Getter and setter pairs cover local and remote endpoints, blocking,
 * rate and buffer limits, keep-alive timings, linger, out-of-band handling and IP version. Further
 * pairs hold flags for closing, suspension, draining and whether data has been written. Send
 * methods push byte arrays, some with an offset and length or a priority. An IFilter can be
 * attached, detached or fetched. The On methods are callbacks for readiness, data, reads, flushes,
 * disconnects and errors, and the disconnect and error callbacks carry a TlsException.
 */
using System;

namespace SqlFunctions {
  internal interface IConnection  {
    object GetValue() ;

    void ReplaceSocket(object jValue);

    String GetText() ;

    void SetLocalHost(String jValue);

    int GetInt() ;
      
    void SetLocalPort(int jValue);

    String GetName() ;

    void SetRemoteHost(String jValue);

    int GetIndex() ;

    void SetRemotePort(int jValue);

    bool IsEnabled() ;

    bool IsVisible() ;
    
    void SetPaused(bool jValue);

    bool GetBlocking() ;

    void SetBlocking(bool jValue);

    long GetRateLimit() ;

    void SetRateLimit(long jValue);

    /// <summary>
    /// A keep-alive flag pair separate from GetKeepAlive and SetKeepAlive further down.
    /// </summary>
    bool GetKeepAlive2() ;

    void SetKeepAlive2(bool jValue);

    bool GetConnected() ;

    void SetConnected(bool jValue);

    bool GetUseIPv6() ;

    void SetUseIPv6(bool jValue);

    int GetIPVersion() ;

    void SetIPVersion(int jValue);

    bool GetIoReady() ;

    void SetIoReady(bool jValue);

    int GetBufferLimit() ;

    void SetBufferLimit(int jValue);

    bool GetDraining() ;

    void SetDraining(bool jValue);

    bool GetLingerEnabled() ;

    void SetLinger(bool jValue);

    int GetLingerTime() ;

    void SetLingerTime(int jValue);

    bool GetOutOfBandInline() ;

    void SetOutOfBandInline(bool jValue);

    bool GetDebug() ;

    void SetDebug(bool jValue);

    bool GetKeepAlive() ;

    void SetKeepAlive(bool jValue);

    int GetKeepAliveTime() ;

    void SetKeepAliveTime(int jValue);

    int GetKeepAliveInterval() ;

    void SetKeepAliveInterval(int jValue);

    int GetReceiveBufferSize() ;

    void SetReceiveBufferSize(int jValue);

    int GetSendBufferSize() ;

    void SetSendBufferSize(int jValue);

    byte[] GetReadPattern() ;

    void SetReadPattern(byte[] jValue);

    int GetMaxChunk() ;

    void SetMaxChunk(int jValue);

    bool GetClosing() ;

    void SetClosing(bool jValue);

    bool GetSuspended() ;

    void SetSuspended(bool jValue);

    bool GetKeepSubscriber() ;

    void SetKeepSubscriber(bool jValue);

    bool GetCompleteOnSwitch() ;

    void SetCompleteOnSwitch(bool jValue);

    bool GetHasWritten() ;

    void SetHasWritten(bool jValue);

    void ResumeReceive();

    void SetReceiveEnabled(bool jValue);

    /// <summary>
    /// Takes two flags at once, unlike the single-flag setters around it.
    /// </summary>
    void SetRange(bool jValue, bool jValue1);

    void SendUrgentData(byte[] headerData);

    void SendChecked(byte[] j, int off, int len);

    /// <summary>
    /// The only send that takes a priority argument after the byte range.
    /// </summary>
    void SendWithPriority(byte[] buffer, int offset, int count, int priority);
    
    int GetProtocolOffset();

    void Send(byte[] headerData);

    void DetachFilter();

    void AttachFilter(IFilter filter);

    IFilter GetCurrentFilter();

    void OnReady();

    void OnDisconnected(TlsException error);

    void OnFailure(TlsException error);

    /// <summary>
    /// Gets a byte array with a flag, whereas OnRead below takes an integer before the bytes.
    /// </summary>
    void OnData(byte[] jData, bool jColumnType);

    void OnWriteError(TlsException error);

    void OnFlush();

    void OnRead(int jValue, byte[] jData);
  }
}
