/*
 * Buffers bytes arriving from a socket in a ring buffer and cuts them into messages: CR or LF
 * terminated lines, data up to a byte pattern, or chunks capped by a size limit. Incoming bytes
 * enter through ReadBytes or CommitWrite, which advance writePosition and call ResumeReceive;
 * ProcessReceived then slices messages from readStart and hands each to OnData, which forwards to
 * the SecureSocketClient. Outgoing bytes pass through DispatchWrite to an attached IFilter or to
 * the subclass's OnWrite. Most state is guarded by SyncRoot, and linkState moves between
 * disconnected, established and closing as connections open, receive zero bytes or reset.
 */
using System;
using System.Net.Sockets;
using System.Threading;
using System.Runtime;
using System.Runtime.CompilerServices;

namespace SqlFunctions
{
/// <summary>
/// Subclasses must override IsReadable, StartReceiving, OnReset, OnReady and OnWrite, whose base
/// versions throw NotSupportedException.
/// </summary>
internal abstract class BufferedSocketChannel : SynchronizedComponent, IChannel
{
    private const int LinkDisconnected = 0;
    private const int LinkEstablished = 1;
    private const int LinkClosing = 2;

    /// <summary>
    /// 0 makes SetRange wait until the link is established and makes Fail record its error on the
    /// event sink; 1 does neither.
    /// </summary>
    private int connectMode;
    private bool connectedFlag;
    protected SecureSocketClient eventSink = null;
    protected Socket activeSocket = null;
    protected Socket socket = null;
    protected bool wouldBlock = false;
    protected bool blockingEnabled = true;
    protected int protocolOffset = 0;
    protected bool receiveEnabled = true;
    /// <summary>
    /// Ring buffer: readStart marks the first unconsumed byte, readPosition is the scan cursor, and
    /// writePosition is where the next incoming byte goes. One slot is always left empty, so
    /// readStart == writePosition means empty.
    /// </summary>
    protected byte[] receiveBuffer = null;
    protected byte[] spareBuffer = null;
    protected int readStart = 0;
    protected int readPosition = 0;
    protected int writePosition = 0;
    protected int linkState = LinkDisconnected;
    protected bool hasWritten = false;
    protected bool flushed = false;
    protected Thread worker = null;
    protected TlsException pendingError = null;
    protected bool closing = false;
    protected bool closeRequested = false;
    protected bool suspended = false;
    protected bool keepAlive = true;
    private bool paused = false;
    private bool draining = false;
    private bool ioReady = false;
    /// <summary>
    /// Largest message, in bytes, handed out without a terminator or pattern match; SetBufferLimit
    /// caps it at the ring capacity.
    /// </summary>
    private int bufferLimit = 2048;
    private int maxChunk = 0;
    /// <summary>
    /// CR (13) or LF (10) that ended the last delivered line, or -1. It lets the LF of a CRLF be
    /// skipped even when it arrives in a later packet.
    /// </summary>
    private int lastTerminator = -1;
    protected long bytesThisSecond = 0L;
    private long rateLimit = 0L;
    private long rateStart = 0L;
    protected long windowStart = 0L;
    private bool processing = false;
    private byte[] readPattern = SynchronizedComponent.EmptyBytes;
    private bool completeOnSwitch = false;
    private bool keepSubscriber = false;
    protected bool needsCopy = false;
    protected bool usingTempBuffer = false;
    protected IFilter currentFilter = null;
    protected byte[] tempBuffer = null;

    public BufferedSocketChannel(SecureSocketClient d, Socket s, object w) : base(w) {
      eventSink = d;
      socket = s;
      // 65537 bytes give a usable capacity of 65536, because one slot stays empty.
      receiveBuffer = new byte[65537];
    }
    public void ReplaceSocket(object d) {
      // SetRange(false, false) runs before the socket is swapped, so a connection that has already
      // dropped is reset and reported first.
      SetRange(false, false); activeSocket = null; socket = (Socket)d;
    }
    public object GetValue() {
      object d = activeSocket;
      return d;
    }
    public void SetReceiveEnabled(bool d) {
      bool s = false;
      object w = null;

      try {
        System.Threading.Monitor.Enter(w = this.SyncRoot, ref s);
        {
          receiveEnabled = d;
          if (d) {
            // Re-runs delivery on bytes already buffered, which receive may have been holding back
            // while it was disabled.
            ResumeReceive();
          }
        }
      } finally { if (s) { System.Threading.Monitor.Exit(w); } }
    }

    public bool IsVisible() {
      bool d = paused;
      return d;
    }

    public void SetPaused(bool d) {
      paused = d;
    }

    public bool GetDraining() {
      bool d = draining;
      return d;
    }

    public void SetDraining(bool d) {
      draining = d;
    }

    public bool GetIoReady() {
      bool d = ioReady;
      return d;
    }

    public void SetIoReady(bool d) {
      bool s = false;
      object w = null;

      try {
        System.Threading.Monitor.Enter(w = this.SyncRoot, ref s);
        {
          // Switching line mode changes how buffered bytes are framed, so ResumeReceive re-scans
          // them at once.
          ioReady = d; if (receiveEnabled) {
            ResumeReceive();
          }
        }
      } finally { if (s) { System.Threading.Monitor.Exit(w); } }
    }

    public byte[] GetReadPattern() {
      bool d = false;
      byte[] s;
      object w = null;

      try {
        System.Threading.Monitor.Enter(w = this.SyncRoot, ref d);
        {
          s = readPattern;
        }
      } finally { if (d) { System.Threading.Monitor.Exit(w); } }
      return s;
    }

    public void SetReadPattern(byte[] d) {
      bool s = false;
      object w = null;

      try {
        System.Threading.Monitor.Enter(w = this.SyncRoot, ref s);
        {
          readPattern = d; if (receiveEnabled) {
            ResumeReceive();
          }
        }
      } finally { if (s) { System.Threading.Monitor.Exit(w); } }
    }

    public int GetBufferLimit() {
      bool d = false;
      int s;
      object w = null;

      try {
        System.Threading.Monitor.Enter(w = this.SyncRoot, ref d);
        {
          s = bufferLimit;
        }
      } finally { if (d) { System.Threading.Monitor.Exit(w); } }
      return s;
    }

    public void SetBufferLimit(int d) {
      bool s = false;
      object w = null;

      try {
        System.Threading.Monitor.Enter(w = this.SyncRoot, ref s);
        {
          // Clamped to Length - 1 (65536), the most the ring can hold, so the limit can always be
          // reached.
          if (d >= receiveBuffer.Length) {
            d = receiveBuffer.Length - 1;
          }
          bufferLimit = d; if (receiveEnabled) {
            ResumeReceive();
          }
        }
      } finally { if (s) { System.Threading.Monitor.Exit(w); } }
    }

    public int GetMaxChunk() {
      bool d = false;
      int s;
      object w = null;

      try {
        System.Threading.Monitor.Enter(w = this.SyncRoot, ref d);
        {
          s = maxChunk;
        }
      } finally { if (d) { System.Threading.Monitor.Exit(w); } }
      return s;
    }

    public void SetMaxChunk(int d) {
      bool s = false;
      object w = null;

      try {
        System.Threading.Monitor.Enter(w = this.SyncRoot, ref s);
        {
          maxChunk = d; if (receiveEnabled) {
            ResumeReceive();
          }
        }
      } finally { if (s) { System.Threading.Monitor.Exit(w); } }
    }

    public bool GetClosing() {
      bool d = closing;
      return d;
    }

    public void SetClosing(bool d) {
      closeRequested = false; closing = d;
    }

    public bool GetSuspended() {
      bool d = suspended;
      return d;
    }

    public void SetSuspended(bool d) {
      suspended = d;
    }

    public int GetProtocolOffset() {
      int d = protocolOffset;
      return d;
    }

    public bool GetConnected() {
      bool d = connectedFlag;
      return d;
    }

    public void SetConnected(bool d) {
      connectedFlag = d;
    }

    public long GetRateLimit() {
      long d = rateLimit;
      return d;
    }

    public void SetRateLimit(long d) {
      rateLimit = d;
    }

    public bool GetKeepAlive2() {
      bool d = keepAlive;
      return d;
    }

    public void SetKeepAlive2(bool d) {
      keepAlive = d;
    }

    public void ResumeReceive() {
      this.ProcessReceived(true);
    }

    public void SetRange(bool d, bool s) {
      if (d) {
        // A true second argument selects mode 0, where this call blocks until StartReceiving and
        // the receive path mark the link established.
        connectMode = (s) ? 0 : 1; wouldBlock = false;
        try {
          StartReceiving();
          if (connectMode == 0) {
            while (!IsEstablished()) {
              if (activeSocket == null)
                throw new TlsException(1120, "Connection dropped by remote host.");
              eventSink.WaitForTimeout();
            }
          }

        } catch (TlsException w) {
          // Captured before ResetConnection runs: a link that is closing while bytes remain unread
          // still has its pending error reported before the exception is rethrown.
          bool aa = (this.linkState == LinkClosing) && this.IsWindowsPlatform();
          ResetConnection();
          if (aa) OnFailure(pendingError);

          throw w;
        }
      } else if (activeSocket == null) {
        ResetConnection();
        OnFailure(pendingError);
      }
    }

    public void Send(byte[] d) {
      SendChecked(d, 0, d.Length);
    }

    public void SendChecked(byte[] d, int s, int w) {
      bool aa = false;
      object ab = null;

      try {
        System.Threading.Monitor.Enter(ab = this.SyncRoot, ref aa);
        {
          // Only the connected check is done under the lock; the write itself runs outside it
          // through DispatchWrite.
          if (activeSocket == null) throw new TlsException(1117, "Action impossible while not connected.");
        }
      } finally { if (aa) { System.Threading.Monitor.Exit(ab); } }
      DispatchWrite(d, s, w, 1, blockingEnabled);
    }

    public void SendWithPriority(byte[] d, int s, int w, int aa) {
      DispatchWrite(d, s, w, aa, true);
    }

    public void DispatchWrite(byte[] d, int s, int w, int aa, bool ab) {
      bool ac = false;
      object ad = null;

      try {
        System.Threading.Monitor.Enter(ad = this.SyncRoot, ref ac);
        {
          // A non-blocking write goes ahead only when wouldBlock is set, and doing so clears the
          // flag. Otherwise OnBlock clears the sink's ready flag and error 135 is thrown.
          // SendWithPriority always passes true and skips this gate.
          if (wouldBlock || ab) {
            wouldBlock = false;
          } else {
            this.OnBlock(); throw new TlsException(135, "Operation would block.");
          }
        }
      } finally { if (ac) { System.Threading.Monitor.Exit(ad); } }
      // Direction 0 records outgoing bytes; 1 is used for incoming data in ReadBytes and
      // CommitWrite.
      eventSink.RecordTransfer(0, d, s, w);
      if (currentFilter != null) {
        currentFilter.WriteData(d, s, w, aa);
      } else {
        this.OnWrite(d, s, w, aa, ab);
      }
    }

    /// <summary>
    /// Copies s bytes starting at readStart into d, in two pieces when the data wraps. Example with
    /// Length 65537, readStart 65530 and s 10: 7 bytes come from 65530..65536 and 3 from 0..2.
    /// </summary>
    protected void CopyFromReceiveBuffer(byte[] d, int s) {
      int w;

      if (writePosition > readStart) {
        System.Array.Copy(receiveBuffer, readStart, d, 0, s);
      } else if (readStart + s <= receiveBuffer.Length) {
        System.Array.Copy(receiveBuffer, readStart, d, 0, s);
      } else {
        System.Array.Copy(receiveBuffer, readStart, d, 0, receiveBuffer.Length - readStart);
        w = s - (receiveBuffer.Length - readStart);
        System.Array.Copy(receiveBuffer, 0, d, receiveBuffer.Length - readStart, w);
      }
    }

    /// <summary>
    /// Scans for pattern d from readPosition and returns the bytes before it, with s set to true
    /// and readPosition moved past the pattern. It returns limit bytes with s left false once that
    /// many are scanned unmatched, and null when too few bytes remain to test a match. readPosition
    /// keeps its progress between calls.
    /// </summary>
    protected byte[] ReadUntilMatch(byte[] d, ref bool s) {
      int w = readPosition;
      int aa = 0;
      int ab = d.Length;
      byte[] ac = null;
      int ad = GetBufferLimit();
      int ae, af, ag;

      if (GetMaxChunk() > 0) {
        // A positive maxChunk lowers the effective limit; 0 leaves bufferLimit alone.
        ad = Math.Min(GetMaxChunk(), ad);
      }

      // The first pass tests readPosition itself (offset 0), later passes step by one, and each
      // needs at least a full pattern length of bytes before writePosition.
      while ((w = this.OffsetIfAvailable(readPosition, aa, ab)) != -1) {
        readPosition = w;
        // Example: limit 4, pattern CRLF, buffer "abcdef" from 0. When readPosition reaches 4 the
        // scanned length equals 4, so "abcd" is returned unmatched.
        if (ad > 0 && WrapIndex(readPosition, -readStart) == ad) {
          if (spareBuffer != null) {
            // When a reusable spareBuffer exists, the valid length goes into eventSink.dkv,
            // because the array's own length does not show it.
            ac = spareBuffer; eventSink.dkv = ad;
          } else {
            ac = new byte[ad];
          }
          CopyFromReceiveBuffer(ac, ad);
          break;
        }

        ae = readPosition;
        for (af = 0; af < ab && receiveBuffer[ae] == d[af]; ++af) {
          ae = WrapIndex(ae, 1);
        }

        if (af == ab) {
          // ae is just past the pattern. Subtracting the pattern length gives the byte count
          // before it, e.g. "ab\r\n" at readStart 0 gives 4 - 2 = 2.
          ag = WrapIndex(ae, -readStart) - ab;
          if (spareBuffer != null) {
            ac = spareBuffer; eventSink.dkv = ag;
          } else {
            ac = new byte[ag];
          }
          CopyFromReceiveBuffer(ac, ag); readPosition = ae;
          s = true; break;
        }

        aa = 1;
      }

      return ac;
    }

    /// <summary>
    /// Returns d + s wrapped, if at least w bytes lie between that index and writePosition,
    /// otherwise -1.
    /// </summary>
    protected int OffsetIfAvailable(int d, int s, int w) {
      int aa = WrapIndex(d, s);
      int ab = (WrapIndex(writePosition, -aa) >= w ? aa : -1);
      return ab;
    }

    /// <summary>
    /// Wraps only once, so |s| must stay below the buffer length. WrapIndex(writePosition,
    /// -readStart) is how the class counts buffered bytes.
    /// </summary>
    protected int WrapIndex(int d, int s) {
      int w;
      int aa;

      w = d + s;
      if (w < 0) {
        w += receiveBuffer.Length;
      } else if (w >= receiveBuffer.Length) {
        w -= receiveBuffer.Length;
      }
      aa = w;
      return aa;
    }

    /// <summary>
    /// Returns the bytes before the first CR or LF, without the terminator, or null if none is
    /// buffered yet; readPosition then stays on the last byte scanned. Example: "ab\r" at 0 leaves
    /// readPosition 3 and returns 3 - 0 - 1 = 2 bytes.
    /// </summary>
    protected byte[] ReadLine() {
      int d = readPosition;
      int s = 0;
      byte[] w = null;

      while ((d = this.OffsetIfAvailable(d, s, 1)) != -1) {
        readPosition = d;
        var aa = receiveBuffer[readPosition];

        if (aa == 10 || aa == 13) {
          readPosition = WrapIndex(readPosition, 1);
          int ab = WrapIndex(readPosition, -readStart) - 1;

          if (spareBuffer != null) {
            w = spareBuffer; eventSink.dkv = ab;
          } else {
            w = new byte[ab];
          }
          CopyFromReceiveBuffer(w, ab); lastTerminator = aa;
          break;
        }

        s = 1;
      }

      var ac = w;
      return ac;
    }

    /// <summary>
    /// Fallback framing: returns exactly limit bytes once that many are buffered, or, when no read
    /// pattern is set, everything buffered. Returns null while a pattern is set and fewer than
    /// limit bytes wait.
    /// </summary>
    protected byte[] HasPendingWork() {
      byte[] d;
      int s = GetBufferLimit();
      int w;
      byte[] aa;

      if (GetMaxChunk() > 0) {
        s = Math.Min(GetMaxChunk(), s);
      }

      if (WrapIndex(writePosition, -readStart) >= s) {
        if (spareBuffer != null) {
          d = spareBuffer; eventSink.dkv = s;
        } else {
          d = new byte[s];
        }
        CopyFromReceiveBuffer(d, s); readPosition = WrapIndex(readStart, s);
        aa = d;
      } else if (readPattern.Length == 0) {
        w = WrapIndex(writePosition, -readStart);
        if (spareBuffer != null) {
          d = spareBuffer; eventSink.dkv = w;
        } else {
          d = new byte[w];
        }
        CopyFromReceiveBuffer(d, w); readPosition = writePosition;
        aa = d;
      } else {
        aa = null;
      }
      return aa;
    }

    /// <summary>
    /// Returns only contiguous space, up to the end of the array or up to readStart, always keeping
    /// one slot free. Example: readStart 0, writePosition 65530 gives 65537 - 65530 - 1 = 6.
    /// </summary>
    protected int GetFreeSpace() {
      int d, s;

      if (writePosition >= readStart) {
        d = receiveBuffer.Length - writePosition;
        if (readStart == 0) d--;
      } else {
        d = readStart - writePosition - 1;
      }
      s = d;
      return s;
    }

    protected bool IsWindowsPlatform() {
      // True while unconsumed bytes remain between readStart and writePosition.
      bool d = (readStart != writePosition);
      return d;
    }

    protected bool IsEstablished() {
      bool d = false;
      bool s;
      object w = null;

      try {
        System.Threading.Monitor.Enter(w = this.SyncRoot, ref d);
        {
          s = (this.linkState == LinkEstablished);
        }
      } finally { if (d) { System.Threading.Monitor.Exit(w); } }
      return s;
    }

    protected void ResetConnection() {
      bool d = false;
      object s = null;

      try {
        System.Threading.Monitor.Enter(s = this.SyncRoot, ref d);
        {
          if (currentFilter != null) {
            // The filter is told to close only while the link is established; it is dropped
            // without notice once disconnected or closing.
            if (this.linkState != LinkDisconnected && this.linkState != LinkClosing) {
              currentFilter.CloseConnection();
            }
            currentFilter = null; tempBuffer = null;
            usingTempBuffer = needsCopy = false;
          }
          OnReset();
        }
      } finally { if (d) { System.Threading.Monitor.Exit(s); } }
    }

    /// <summary>
    /// Disconnect without an error: wakes waiters in mode 0, passes 0 to the timeout state, and
    /// reports the close. OnFlush runs only if a socket is still active.
    /// </summary>
    protected void IsNonWindowsMono() {
      if (connectMode == 0) {
        LockSignal.W(this.SyncRoot);
      }
      eventSink.UpdateTimeoutState(0);
      OnDisconnected(null);
      if (activeSocket != null) {
        OnFlush();
      }
    }

    protected void Fail(TlsException d) {
      if (connectMode == 0) {
        // Only the first error is kept on the sink, so later failures do not hide the original
        // cause.
        if (eventSink.PendingError == null) {
          eventSink.PendingError = d;
        }
      }
      OnDisconnected(d); LockSignal.W(this.SyncRoot);
    }

    /// <summary>
    /// Throttles by waiting on the event sink for as long as the measured rate exceeds rateLimit. A
    /// rate of -1 (no limit) skips the loop.
    /// </summary>
    protected void GetCharset() {
      long d = GetCurrentRate();

      if (d >= 0) {
        while (d > rateLimit) {
          eventSink.WaitForTimeout(); d = GetCurrentRate();
        }
      }
    }

    /// <summary>
    /// d is the number of bytes just received: into receiveBuffer at writePosition, into tempBuffer
    /// while a filter is attached, or at readStart while needsCopy is set. A d of 0 or less marks
    /// the link closing.
    /// </summary>
    protected void CommitWrite(int d) {
      try {
        if (d > 0) {
          if (currentFilter != null) {
            if (needsCopy) {
              currentFilter.SendApplicationData(receiveBuffer, readStart, d); needsCopy = false;
            } else {
              currentFilter.SendApplicationData(tempBuffer, 0, d);
            }
            // While a filter is active it consumes the bytes, and the application sees them only
            // through what the filter later supplies, so the ring's write position stays put.
            d = 0;
          }

          // Set by Detach or DetachFilter: bytes the filter left in tempBuffer are moved into the
          // ring at writePosition and the filter state is cleared.
          if (usingTempBuffer) {
            if (tempBuffer != null) {
              System.Array.Copy(tempBuffer, 0, receiveBuffer, writePosition, d);
            } else {
              d = 0;
            }
            usingTempBuffer = false; currentFilter = null; tempBuffer = null;
          }

          if (currentFilter == null) {
            eventSink.RecordTransfer(1, receiveBuffer, writePosition, d);
          }

          writePosition = WrapIndex(writePosition, d); hasWritten = true;
        } else if (this.linkState != LinkDisconnected) {
          this.linkState = LinkClosing;
        }

        ResumeReceive();
      } catch (TlsException e) {
        Fail(e);
      } catch (System.Exception e) {
        Fail(new TlsException(e));
      }
    }

    private void ProcessReceived(bool d) {
      byte[] w;
      object s;

      // Every call passes true, so nothing is delivered once the link is disconnected.
      if (d && this.linkState == LinkDisconnected) { return; }
      // The processing flag blocks re-entry from OnData callbacks, and only the sink's master
      // thread, when one is set, may deliver. Other callers just signal SyncRoot.
      if (!processing && (eventSink.MasterThread == null || Thread.CurrentThread == eventSink.MasterThread)) {
        processing = true;

        try {
          s = activeSocket;
          // Stops when a callback replaces activeSocket, so bytes are not framed for a connection
          // that has changed.
          while (s == activeSocket) {
            if (lastTerminator != -1) {
              // A CR or LF ended the last line but nothing follows yet. Delivery waits so that the
              // LF of a split CRLF can still be dropped.
              if (!this.IsWindowsPlatform()) { break; }
              if (lastTerminator == 13 && receiveBuffer[readPosition] == 10) {
                readStart = readPosition = this.OffsetIfAvailable(readPosition, 1, 0);
              }
              lastTerminator = -1;
            }

            if (!receiveEnabled) { break; }
            // Priority order is line mode, then pattern, then limit or all. Each delivered message
            // moves readStart to readPosition, which consumes it, and the loop runs again.
            if (this.IsWindowsPlatform()) {
              if (GetIoReady()) {
                w = ReadLine();
                if (w != null) {
                  readStart = readPosition;
                  eventSink.UpdateTimeoutState(w == spareBuffer ? eventSink.dkv : w.Length);
                  OnData(w, true); continue;
                }
              }

              if (readPattern.Length != 0) {
                bool aa = false;

                w = this.ReadUntilMatch(readPattern, ref aa);
                if (w != null) {
                  readStart = readPosition;
                  eventSink.UpdateTimeoutState(w == spareBuffer ? eventSink.dkv : w.Length);
                  OnData(w, aa); continue;
                }
              }

              w = this.HasPendingWork();
              if (w != null) {
                readStart = readPosition;
                eventSink.UpdateTimeoutState(w == spareBuffer ? eventSink.dkv : w.Length);
                OnData(w, false); continue;
              }
            }

            // On a closing link, bytes that no framing rule can deliver are discarded.
            if (d && this.linkState == LinkClosing) { readStart = readPosition = writePosition; }

            break;
          }
        } finally {
          processing = false;

          // A close requested during delivery runs only after the buffer has drained.
          if (closing && closeRequested && !this.IsWindowsPlatform()) {
            closeRequested = false; SetRange(false, false);
          }
        }
        // A closing link is reset and its error reported only once every buffered byte has been
        // consumed.
        if (d && this.linkState == LinkClosing && !this.IsWindowsPlatform()) {
          ResetConnection(); OnFailure(pendingError); pendingError = null;
        }
        if (d && this.linkState == LinkEstablished) OnReady();
      } else {
        LockSignal.W(this.SyncRoot);
      }
    }

    /// <summary>
    /// Returns -1 when no limit is set, 0 when no time has elapsed, otherwise bytes per 1000 clock
    /// units. Example: 5000 bytes over 2500 units gives 5000 / 2.5 = 2000. The counters reset once
    /// more than 60000 units pass since windowStart.
    /// </summary>
    private long GetCurrentRate() {
      object aa = null;
      long d;
      bool s = false;
      long w;

      try {
        System.Threading.Monitor.Enter(aa = this.SyncRoot, ref s);
        {
          d = ArrayHelper.N();

          if (d - windowStart > 60000) {
            windowStart = rateStart = d;
            bytesThisSecond = 0L;
          }

          if (rateLimit <= 0) {
            w = -1L;
          } else if (d - rateStart <= 0) {
            w = 0L;
          } else {
            if (bytesThisSecond < 0) {
              bytesThisSecond = 0L;
            }

            w = (long)(bytesThisSecond / ((d - rateStart) / 1000.0));
          }
        }
      } finally { if (s) { System.Threading.Monitor.Exit(aa); } }
      return w;
    }


    protected virtual bool IsReadable() {
      throw new NotSupportedException();
    }

    protected virtual void StartReceiving() {
      throw new NotSupportedException();
    }

    protected virtual void OnReset() {
      throw new NotSupportedException();
    }

    public virtual void OnReady()
    {
      throw new NotSupportedException();
    }

    public virtual void OnWrite(byte[] d, int s, int w, int aa, bool ab) {
      throw new NotSupportedException();
    }

    public virtual void OnDisconnected(TlsException d) {
      eventSink.HandleRemoteClose(d);
    }

    public virtual void OnFailure(TlsException d) {
      eventSink.JR(d);
    }

    public virtual void OnData(byte[] d, bool s) {
      eventSink.K(d, s);
    }

    public virtual void OnWriteError(TlsException d) {
      eventSink.JX(d);
    }

    public virtual void OnFlush() {
      eventSink.ResumeNegotiation();
    }

    public virtual void OnBlock() {
      eventSink.ClearReadyFlag();
    }

    public virtual void OnRead(int d, byte[] s) {
      eventSink.FireDataOutHook(d, s);
    }

    /// <summary>
    /// Accepts at most the contiguous free space and returns how many bytes it took; the caller
    /// must offer the rest again. Delivery runs before the method returns.
    /// </summary>
    public int ReadBytes(byte[] d, int s, int w) {
      int aa = Math.Min(w, this.GetFreeSpace());

      Array.Copy(d, s, receiveBuffer, writePosition, aa);
      eventSink.RecordTransfer(1, d, s, aa);
      writePosition = WrapIndex(writePosition, aa);
      ResumeReceive(); int ab = aa;
      return ab;
    }

    public void SendTagged(byte[] d, int s, int w, int aa, int ab) {
      // protocolOffset is stored after the write and later passed to OnRead by ReceiveTagged.
      this.OnWrite(d, s, w, aa, true); protocolOffset = ab;
    }

    public void ReceiveTagged(byte[] d) {
      OnRead(protocolOffset, d);
    }


    public void OnConnectFailed(TlsException d) { }

    public void Flush() { }

    /// <summary>
    /// Drops the filter and sets usingTempBuffer, so the next CommitWrite copies tempBuffer into
    /// the ring, then wakes waiters such as DetachFilter. With d true and completeOnSwitch set, the
    /// link becomes closing.
    /// </summary>
    public void Detach(bool d) {
      bool s = false;
      object w = null;

      try {
        System.Threading.Monitor.Enter(w = this.SyncRoot, ref s);
        {
          usingTempBuffer = true; needsCopy = false; currentFilter = null; LockSignal.W(this.SyncRoot);
        }
      } finally { if (s) { System.Threading.Monitor.Exit(w); } }

      if (d && completeOnSwitch) this.linkState = LinkClosing;
    }

    public void RequestMore() {
      eventSink.WaitForTimeout();
    }

    public IFilter GetCurrentFilter() {
      IFilter d = currentFilter;
      return d;
    }

    public void SetCompleteOnSwitch(bool d) {
      completeOnSwitch = d;
    }

    public bool GetCompleteOnSwitch() {
      bool d = completeOnSwitch;
      return d;
    }

    public void SetKeepSubscriber(bool d) {
      keepSubscriber = d;
    }

    public bool GetKeepSubscriber() {
      bool d = keepSubscriber;
      return d;
    }

    /// <summary>
    /// The socket is made blocking for the handshake. needsCopy is true only when no data has been
    /// received yet, so CommitWrite then passes the filter bytes from receiveBuffer at readStart
    /// rather than from tempBuffer.
    /// </summary>
    public void AttachFilter(IFilter d) {
      activeSocket.Blocking = true;
      tempBuffer = new byte[20480];
      needsCopy = !hasWritten;
      usingTempBuffer = false;
      currentFilter = d;
      currentFilter.StartHandshake(this);

      // If data was already received, the processing guard is cleared and OnReady runs at once
      // instead of waiting for the next receive.
      if (hasWritten) {
        processing = false; OnReady();
      }
    }

    public void DetachFilter() {
      object s = null;
      bool d = false;

      try {
        System.Threading.Monitor.Enter(s = this.SyncRoot, ref d);
        {
          if (currentFilter != null) {
            // With keepSubscriber the filter is only asked to close, and the loop below waits,
            // still holding SyncRoot, until something such as Detach clears currentFilter. Without
            // it the filter is dropped at once.
            if (keepSubscriber) {
              currentFilter.CloseConnection();
            } else {
              currentFilter = null; usingTempBuffer = true; needsCopy = false;
            }
          }
          while (currentFilter != null) {
            eventSink.WaitForTimeout();
          }
        }
      } finally { if (d) { System.Threading.Monitor.Exit(s); } }
      // The blocking mode chosen for ordinary sends is restored after the handshake made the
      // socket blocking.
      if (activeSocket != null) activeSocket.Blocking = blockingEnabled;
    }

    public bool GetHasWritten() {
      bool d = hasWritten;
      return d;
    }

    public void SetHasWritten(bool d) {
      hasWritten = d;
    }
  }}
