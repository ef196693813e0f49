/*
 * Buffers incoming socket bytes in a fixed ring and hands them to subclass callbacks as lines,
 * delimiter-terminated chunks or fixed-size blocks. Received bytes enter through WriteToBuffer or
 * CommitWrite, which advance writePos and call ScheduleFlush. ProcessBuffer then cuts one unit at
 * a time from readStart, passes it to OnDataReceived and moves readStart forward. Framing settings
 * change under SyncRoot, and when autoFlush is on each change re-runs extraction. Outgoing data
 * goes through SendCore to an attached ConnectionHandler or to the SendToHandler override, and a
 * handler can also take over incoming bytes through a separate temporary buffer.
 */
namespace SqlFunctions {
    internal abstract class BufferedSocketConnection : SessionBase, HandshakeStream {

	/// <summary>
	/// Set to 0 when Disconnect is asked to wait and to 1 otherwise. Close pulses waiters only in
	/// mode 0, and SetError records the pending exception only in mode 0.
	/// </summary>
	private int closeMode;

	private bool pendingWrite;

	protected ScriptedSession context = null;

	protected System.Net.Sockets.Socket currentSocket = null;

	protected System.Net.Sockets.Socket socket = null;

	/// <summary>
	/// One-shot permission for a non-blocking send: SendCore clears it on every call, so it covers
	/// at most the next send.
	/// </summary>
	protected bool bypassBlockCheck = false;

	/// <summary>
	/// WriteChecked passes this as its blocking flag, and DetachHandler restores it onto the
	/// socket.
	/// </summary>
	protected bool blockingMode = true;

	protected int pendingCount = 0;

	protected bool autoFlush = true;

	/**
	 * Ring buffer for all incoming bytes.
	 */
	protected byte[] buffer = null;

	/**
	 * Index of the first unread byte inside the buffer.
	 */
	protected int readStart = 0;

	/// <summary>
	/// Scan position of the current search. It runs ahead of readStart while a line or delimiter is
	/// sought, and ProcessBuffer copies it into readStart once a unit is handed on.
	/// </summary>
	protected int readPos = 0;

	/**
	 * Points to the first empty index inside the buffer.
	 */
	protected int writePos = 0;

	/// <summary>
	/// Tested as 0, 1 or 2: IsReady waits for 1, ProcessBuffer does nothing at 0, and CommitWrite
	/// sets 2 when a receive yields no bytes.
	/// </summary>
	protected int connState = 0;

	/// <summary>
	/// Set once any bytes are committed; AttachHandler uses it to decide where the handler's first
	/// data is read from.
	/// </summary>
	protected bool hasData = false;

	protected bool isClosed = false;

	protected System.Threading.Thread workerThread = null;

	protected ExceptionFormatter pendingError = null;

	protected bool shutdownRequested = false;

	protected bool keepAlive = false;

	protected bool isSuspended = false;

	protected bool isEnabled = true;

	private bool idle = false;

	private bool receiving = false;

	private bool sending = false;

	/// <summary>
	/// Block size for ReadAvailable and ReadUntilSequence; in ReadUntilSequence a value of 0
	/// disables the block limit.
	/// </summary>
	private int bufferSize = 2048;

	/// <summary>
	/// When positive, further caps each extracted block below bufferSize.
	/// </summary>
	private int bytesAvailable = 0;

	/// <summary>
	/// Last terminator returned by ReadLine (10 or 13), or -1 if none. After a 13, a directly
	/// following 10 is skipped.
	/// </summary>
	private int lastTerminator = -1;

	/// <summary>
	/// bytesInWindow, rateStart and windowStart feed GetTransferRate, which restarts them every 60
	/// seconds.
	/// </summary>
	protected long bytesInWindow = 0L;

	/// <summary>
	/// Returned by GetIdleMilliseconds, and used by PumpUntilTick and GetTransferRate as a
	/// bytes-per-second ceiling; 0 or less means no limit.
	/// </summary>
	private long lastActivity = 0L;

	private long rateStart = 0L;

	protected long windowStart = 0L;

	/**
	 * Guards against recursion while the buffer is processed.
	 */
	private bool isProcessing = false;

	/**
	 * Byte sequence that terminates a chunk of incoming data.
	 */
	private byte[] delimiter = SessionBase.EmptyBytes;

	/// <summary>
	/// When set, ResetHandler with final true moves connState to 2.
	/// </summary>
	private bool closeAfterFlush = false;

	private bool keepOpen = false;

	/// <summary>
	/// True when the handler's next receive is read from the ring at readStart instead of from
	/// tempBuffer.
	/// </summary>
	protected bool hasStaleBuffer = false;

	/// <summary>
	/// Set when the handler is dropped, so that the next CommitWrite copies the bytes in tempBuffer
	/// into the ring.
	/// </summary>
	protected bool useBuffer = false;

	protected ConnectionHandler handler = null;

	/// <summary>
	/// 20480-byte receive area that AttachHandler allocates while a handler is attached.
	/// </summary>
	protected byte[] tempBuffer = null;

	public BufferedSocketConnection(ScriptedSession session, System.Net.Sockets.Socket initialSocket, object state): base(state) {
	    context = session;
	    socket = initialSocket;
	    // One slot always stays empty so that readStart == writePos can mean empty, which limits
	    // the ring to 65536 unread bytes.
	    this.buffer = new byte[65537];
	}

	/**
	 * Replaces the socket given at construction time.
	 */
	public void Attach(object newSocket) {
	    // The old connection is torn down first. Afterwards GetSocket returns null, because it
	    // reads currentSocket and not the socket field set here.
	    this.Disconnect(false, false);
	    currentSocket = null;
	    socket = (System.Net.Sockets.Socket)newSocket;
	}

	/**
	 * Fetches the current socket object.
	 */
	public object GetSocket() {
	    return currentSocket;
	}

	/// <summary>
	/// Turning autoFlush on runs ProcessBuffer at once, so data held while it was off is delivered.
	/// </summary>
	public void SetAutoFlush(bool value) {
	    lock (SyncRoot) {
	        autoFlush = value;
	        if (value) {
	            this.ScheduleFlush();
	        }
	    }
	}

	public bool IsIdle() {
	    return idle;
	}

	public void SetIdle(bool value) {
	    idle = value;
	}

	public bool IsReceiving() {
	    return receiving;
	}

	public void SetReceiving(bool value) {
	    receiving = value;
	}

	public bool IsSending() {
	    return sending;
	}

	/// <summary>
	/// While this is true, ProcessBuffer extracts lines ending in 10 or 13 before trying delimiter
	/// or block framing.
	/// </summary>
	public void SetSending(bool value) {
	    lock (SyncRoot) {
	        sending = value;
	        if (autoFlush) {
	            this.ScheduleFlush();
	        }
	    }
	}

	public byte[] GetDelimiter() {
	    lock (SyncRoot) {
	        return delimiter;
	    }
	}

	/// <summary>
	/// An empty array disables delimiter framing, which lets ReadAvailable return partial data.
	/// </summary>
	public void SetDelimiter(byte[] value) {
	    lock (SyncRoot) {
	        delimiter = value;
	        if (autoFlush) {
	            this.ScheduleFlush();
	        }
	    }
	}

	public int GetBufferSize() {
	    lock (SyncRoot) {
	        return bufferSize;
	    }
	}

	/**
	 * Sets the block size; it is bounded below the length of the buffer.
	 */
	public void SetBufferSize(int size) {
	    // Clamped to buffer.Length - 1 (65536) because the ring can never hold more unread bytes;
	    // for example, 70000 becomes 65536.
	    lock (SyncRoot) {
	        if (size >= this.buffer.Length) {
	            size = this.buffer.Length - 1;
	        }
	        bufferSize = size;
	        if (autoFlush) {
	            this.ScheduleFlush();
	        }
	    }
	}

	public int GetBytesAvailable() {
	    lock (SyncRoot) {
	        return bytesAvailable;
	    }
	}

	public void SetBytesAvailable(int value) {
	    lock (SyncRoot) {
	        bytesAvailable = value;
	        if (autoFlush) {
	            this.ScheduleFlush();
	        }
	    }
	}

	public bool IsShutdownRequested() {
	    return shutdownRequested;
	}

	/// <summary>
	/// Clearing keepAlive also cancels the deferred disconnect that ProcessBuffer performs once the
	/// buffer drains.
	/// </summary>
	public void SetShutdown(bool value) {
	    keepAlive = false;
	    shutdownRequested = value;
	}

	public bool IsSuspended() {
	    return isSuspended;
	}

	public void SetSuspended(bool value) {
	    isSuspended = value;
	}

	public int GetPendingCount() {
	    return pendingCount;
	}

	public bool HasPendingWrite() {
	    return pendingWrite;
	}

	public void SetPendingWrite(bool value) {
	    pendingWrite = value;
	}

	public long GetIdleMilliseconds() {
	    return lastActivity;
	}

	public void SetLastActivity(long value) {
	    lastActivity = value;
	}

	public bool IsEnabled() {
	    return isEnabled;
	}

	public void SetEnabled(bool value) {
	    isEnabled = value;
	}

	/// <summary>
	/// Always passes final as true, so a drained buffer at connState 2 leads to ResetState and
	/// OnFailed.
	/// </summary>
	public void ScheduleFlush() {
	    ProcessBuffer(true);
	}

	/// <summary>
	/// A graceful call with wait blocks until connState reaches 1 and throws 1120 if currentSocket
	/// becomes null meanwhile. Any ExceptionFormatter resets state, calls OnFailed if unread data
	/// remained at connState 2, and is rethrown. The non-graceful path acts only while
	/// currentSocket is set.
	/// </summary>
	public void Disconnect(bool graceful, bool wait) {
	    if (graceful) {
	        closeMode = wait ? 0 : 1;
	        bypassBlockCheck = false;
	        try {
	            OnReceiveReset();
	            if (closeMode == 0) {
	                while (!IsReady()) {
	                    if (currentSocket == null) {
	                        throw new ExceptionFormatter(1120, "Connection dropped by remote host.");
	                    }
	                    context.WaitRemainingTime();
	                }
	            }
	        } catch (ExceptionFormatter) {
	            bool failed = connState == 2 && this.HasUnread();
	            ResetState();
	            if (failed) {
	                this.OnFailed(pendingError);
	            }
	            throw;
	        }
	    } else if (currentSocket != null) {
	        ResetState();
	        this.OnFailed(pendingError);
	    }
	}

	public void WriteBytes(byte[] data) {
	    WriteChecked(data, 0, data.Length);
	}

	/// <summary>
	/// Fails with 1117 when not connected. The check holds SyncRoot, but the send itself runs
	/// outside the lock.
	/// </summary>
	public void WriteChecked(byte[] data, int offset, int count) {
	    lock (SyncRoot) {
	        if (currentSocket == null) {
	            throw new ExceptionFormatter(1117, "Action impossible while not connected.");
	        }
	    }
	    // Uses flags 1 and blockingMode, so on a non-blocking connection it throws 135 unless
	    // bypassBlockCheck is set.
	    SendCore(data, offset, count, 1, blockingMode);
	}

	public void WriteWithOffset(byte[] data, int offset, int count, int flags) {
	    SendCore(data, offset, count, flags, true);
	}

	/// <summary>
	/// The data is logged as script step 0 before dispatch, and an attached handler takes
	/// precedence over SendToHandler.
	/// </summary>
	public void SendCore(byte[] data, int offset, int count, int flags, bool blocking) {
	    lock (SyncRoot) {
	        if (!bypassBlockCheck && !blocking) {
	            this.OnWouldBlock();
	            throw new ExceptionFormatter(135, "Operation would block.");
	        }
	        // The bypass is consumed here whether or not it was needed.
	        bypassBlockCheck = false;
	    }
	    context.WriteScriptStep(0, data, offset, count);
	    if (handler != null) {
	        handler.Send(data, offset, count, flags);
	    } else {
	        SendToHandler(data, offset, count, flags, blocking);
	    }
	}

	/**
	 * Copies count bytes from the buffer, starting at readStart and continuing
	 * from the beginning of the buffer when its end is reached.
	 */
	protected void CopyFromBuffer(byte[] target, int count) {
	    // The copy is contiguous when the unread region does not wrap or the bytes end before the
	    // array end; otherwise it splits. For example, readStart 65535 with count 4 takes 2 bytes
	    // from the end and 2 from index 0.
	    if (this.writePos > readStart || readStart + count <= this.buffer.Length) {
	        System.Array.Copy(this.buffer, readStart, target, 0, count);
	    } else {
	        int firstPart = this.buffer.Length - readStart;
	        System.Array.Copy(this.buffer, readStart, target, 0, firstPart);
	        System.Array.Copy(this.buffer, 0, target, firstPart, count - firstPart);
	    }
	}

	/**
	 * Returns the data up to the given termination sequence, or a full block,
	 * or null if neither is available yet.
	 */
	protected byte[] ReadUntilSequence(byte[] sequence, ref bool found) {
	    int index;
	    int step = 0;
	    int length = sequence.Length;
	    // The block limit is bufferSize, capped by bytesAvailable when that is positive.
	    int limit = GetBufferSize();
	    if (this.GetBytesAvailable() > 0) {
	        limit = System.Math.Min(this.GetBytesAvailable(), limit);
	    }
	    // The first pass (step 0) re-examines readPos, so a scan resumes where the last call
	    // stopped. Later passes step one byte and end once fewer than sequence.Length bytes
	    // remain.
	    while ((index = FindIndex(readPos, step, length)) != -1) {
	        readPos = index;
	        // Once limit bytes precede the candidate, a full block is returned with found left
	        // false. readPos stays at readStart + limit, so the caller consumes exactly that
	        // block.
	        if (limit > 0 && this.WrapIndex(readPos, -readStart) == limit) {
	            byte[] block = new byte[limit];
	            CopyFromBuffer(block, limit);
	            return block;
	        }
	        int position = readPos;
	        int matched = 0;
	        while (matched < length && this.buffer[position] == sequence[matched]) {
	            position = this.WrapIndex(position, 1);
	            matched++;
	        }
	        if (matched == length) {
	            // The length excludes the delimiter, while readPos moves past it so the caller
	            // discards it. For example, with bytes a, b, CR, LF at readStart 0 and delimiter
	            // CR, LF, the match is at 2, position becomes 4 and count is 2.
	            int count = this.WrapIndex(position, -readStart) - length;
	            byte[] data = new byte[count];
	            CopyFromBuffer(data, count);
	            readPos = position;
	            found = true;
	            return data;
	        }
	        step = 1;
	    }
	    return null;
	}

	/**
	 * Returns the index start + offset, or -1 if fewer than size bytes
	 * are available from there.
	 */
	protected int FindIndex(int start, int offset, int size) {
	    // With size 0 the check always passes, making this a plain one-step wrap; otherwise size
	    // bytes must lie between index and writePos.
	    int index = this.WrapIndex(start, offset);
	    return this.WrapIndex(this.writePos, -index) >= size ? index : -1;
	}

	/**
	 * Calculates a new index in the buffer, wrapping around its ends.
	 */
	protected int WrapIndex(int start, int offset) {
	    // Only offsets smaller than the buffer length are handled: WrapIndex(65536, 1) gives 0 and
	    // WrapIndex(5, -10) gives 65532. WrapIndex(writePos, -readStart) is the count of unread
	    // bytes.
	    int index = start + offset;
	    if (index < 0) {
	        index += this.buffer.Length;
	    } else if (index >= this.buffer.Length) {
	        index -= this.buffer.Length;
	    }
	    return index;
	}

	/**
	 * Reads a line terminated by a linefeed or carriage return, excluding the terminator.
	 */
	protected byte[] ReadLine() {
	    int index;
	    int step = 0;
	    // Scans one byte per pass from readPos. It returns null when no terminator has arrived
	    // yet, leaving readPos at the last byte checked.
	    while ((index = FindIndex(readPos, step, 1)) != -1) {
	        readPos = index;
	        int ch = this.buffer[readPos];
	        if (ch == 10 || ch == 13) {
	            readPos = this.WrapIndex(readPos, 1);
	            // Subtracting one drops the terminator: for h, i, CR at readStart 0, the
	            // terminator is at 2, readPos becomes 3 and the line is 2 bytes.
	            int count = this.WrapIndex(readPos, -readStart) - 1;
	            byte[] line = new byte[count];
	            CopyFromBuffer(line, count);
	            lastTerminator = ch;
	            return line;
	        }
	        step = 1;
	    }
	    return null;
	}

	protected byte[] ReadAvailable() {
	    byte[] data;
	    int size = GetBufferSize();
	    if (this.GetBytesAvailable() > 0) {
	        size = System.Math.Min(this.GetBytesAvailable(), size);
	    }
	    // A full block is returned whenever enough bytes are buffered, even when a delimiter is
	    // set.
	    if (this.WrapIndex(this.writePos, -readStart) >= size) {
	        data = new byte[size];
	        CopyFromBuffer(data, size);
	        readPos = this.WrapIndex(readStart, size);
	        return data;
	    }
	    // Without a delimiter everything buffered is handed on at once; with one, partial data
	    // waits for the delimiter or a full block.
	    if (delimiter.Length == 0) {
	        int count = this.WrapIndex(this.writePos, -readStart);
	        data = new byte[count];
	        CopyFromBuffer(data, count);
	        readPos = this.writePos;
	        return data;
	    }
	    return null;
	}

	/**
	 * Calculates the number of bytes that can be written into the buffer at once.
	 */
	protected int GetFreeSpace() {
	    // Free space is counted only up to readStart or the array end, so a caller may need a
	    // second write after wrapping.
	    if (this.writePos < readStart) {
	        return readStart - this.writePos - 1;
	    }
	    int free = this.buffer.Length - this.writePos;
	    // The last slot stays free when readStart is 0, so writePos never wraps onto readStart;
	    // for example, writePos 65530 gives 6.
	    if (readStart == 0) {
	        free--;
	    }
	    return free;
	}

	/**
	 * Returns true if the buffer holds unread bytes.
	 */
	protected bool HasUnread() {
	    return readStart != this.writePos;
	}

	protected bool IsReady() {
	    lock (SyncRoot) {
	        return connState == 1;
	    }
	}

	/// <summary>
	/// The handler is reset only when connState is neither 0 nor 2, and OnSendReset runs in every
	/// case.
	/// </summary>
	protected void ResetState() {
	    lock (SyncRoot) {
	        if (handler != null) {
	            if (!(connState == 0 || connState == 2)) {
	                handler.Reset();
	            }
	            handler = null;
	            tempBuffer = null;
	            useBuffer = hasStaleBuffer = false;
	        }
	        OnSendReset();
	    }
	}

	/// <summary>
	/// Waiters are woken only in closeMode 0, and OnDisconnected fires only while currentSocket is
	/// set.
	/// </summary>
	protected void Close() {
	    if (closeMode == 0) {
	        ThreadUtil.PulseAll(SyncRoot);
	    }
	    context.UpdateTimeoutState(0);
	    this.OnClosed(null);
	    if (currentSocket != null) {
	        this.OnDisconnected();
	    }
	}

	protected void SetError(ExceptionFormatter error) {
	    // Only the first error is kept in context.PendingException, and only in closeMode 0;
	    // waiters are woken in every case.
	    if (closeMode == 0 && context.PendingException == null) {
	        context.PendingException = error;
	    }
	    this.OnClosed(error);
	    ThreadUtil.PulseAll(SyncRoot);
	}

	protected void PumpUntilTick() {
	    // A rate of -1 means no limit, so the wait is skipped; otherwise it waits until the
	    // measured rate is at or below lastActivity.
	    long rate = GetTransferRate();
	    if (rate >= 0L) {
	        while (rate > lastActivity) {
	            context.WaitRemainingTime();
	            rate = GetTransferRate();
	        }
	    }
	}

	/**
	 * Called after count bytes have been received into the buffer.
	 */
	protected void CommitWrite(int count) {
	    // With a handler attached, the bytes go to the handler, from the ring at readStart when
	    // hasStaleBuffer is set and otherwise from tempBuffer. count is then zeroed so writePos
	    // does not move.
	    try {
	        if (count > 0) {
	            if (handler != null) {
	                if (hasStaleBuffer) {
	                    handler.Receive(this.buffer, readStart, count);
	                    hasStaleBuffer = false;
	                } else {
	                    handler.Receive(tempBuffer, 0, count);
	                }
	                count = 0;
	            }
	            // After the handler was dropped, bytes received into tempBuffer are copied into
	            // the ring, and the handler state is cleared.
	            if (useBuffer) {
	                if (tempBuffer != null) {
	                    System.Array.Copy(tempBuffer, 0, this.buffer, this.writePos, count);
	                } else {
	                    count = 0;
	                }
	                useBuffer = false;
	                handler = null;
	                tempBuffer = null;
	            }
	            if (handler == null) {
	                context.WriteScriptStep(1, this.buffer, this.writePos, count);
	            }
	            this.writePos = this.WrapIndex(this.writePos, count);
	            this.hasData = true;
	        } else if (connState != 0) {
	            connState = 2;
	        }
	        this.ScheduleFlush();
	    } catch (ExceptionFormatter e) {
	        this.SetError(e);
	    } catch (System.Exception e) {
	        this.SetError(new ExceptionFormatter(e));
	    }
	}

	/**
	 * Hands the buffered data on as lines, delimited chunks or blocks.
	 */
	private void ProcessBuffer(bool final) {
	    if (final && connState == 0) {
	        return;
	    }
	    // Reentrant calls, such as from OnDataReceived, and calls from a thread other than
	    // context.OwnerThread only wake waiters and return.
	    if (isProcessing || (context.OwnerThread != null && !object.ReferenceEquals(System.Threading.Thread.CurrentThread, context.OwnerThread))) {
	        ThreadUtil.PulseAll(SyncRoot);
	        return;
	    }
	    isProcessing = true;
	    try {
	        System.Net.Sockets.Socket startSocket = currentSocket;
	        // The loop stops if a callback switches currentSocket.
	        while (startSocket == currentSocket) {
	            // Completes a CR-LF pair: if the last line ended in 13 and the next byte is 10,
	            // that byte is consumed. This check stays pending until another byte arrives.
	            if (lastTerminator != -1) {
	                if (!this.HasUnread()) {
	                    break;
	                }
	                if (lastTerminator == 13 && this.buffer[readPos] == 10) {
	                    readStart = readPos = FindIndex(readPos, 1, 0);
	                }
	                lastTerminator = -1;
	            }
	            // With autoFlush off, data stays buffered until it is turned back on.
	            if (!autoFlush) {
	                break;
	            }
	            byte[] data;
	            // Each pass hands on one unit, trying line, then delimiter, then block; continue
	            // repeats until nothing more can be cut.
	            if (this.HasUnread()) {
	                if (this.IsSending()) {
	                    data = ReadLine();
	                    if (data != null) {
	                        readStart = readPos;
	                        context.UpdateTimeoutState(data.Length);
	                        OnDataReceived(data, true);
	                        continue;
	                    }
	                }
	                if (delimiter.Length != 0) {
	                    bool found = false;
	                    data = ReadUntilSequence(delimiter, ref found);
	                    if (data != null) {
	                        readStart = readPos;
	                        context.UpdateTimeoutState(data.Length);
	                        OnDataReceived(data, found);
	                        continue;
	                    }
	                }
	                data = this.ReadAvailable();
	                if (data != null) {
	                    readStart = readPos;
	                    context.UpdateTimeoutState(data.Length);
	                    OnDataReceived(data, false);
	                    continue;
	                }
	            }
	            // At connState 2 the remainder that could not be framed is discarded.
	            if (final && connState == 2) {
	                readStart = readPos = this.writePos;
	            }
	            break;
	        }
	    } finally {
	        isProcessing = false;
	        // A pending shutdown with keepAlive set disconnects once the buffer is empty.
	        if (shutdownRequested && keepAlive && !this.HasUnread()) {
	            keepAlive = false;
	            this.Disconnect(false, false);
	        }
	    }
	    // A drained buffer at connState 2 ends the connection through ResetState and OnFailed,
	    // then clears pendingError.
	    if (final && connState == 2 && !this.HasUnread()) {
	        ResetState();
	        this.OnFailed(pendingError);
	        pendingError = null;
	    }
	    if (final && connState == 1) {
	        this.OnStartReceive();
	    }
	}

	/**
	 * Returns the bytes per second in the current window, or -1 if no limit is set.
	 */
	private long GetTransferRate() {
	    lock (SyncRoot) {
	        long now = SystemUtil.GetUnixTimeMilliseconds();
	        // Counts are kept per 60-second window, after which the window restarts at zero.
	        if (now - windowStart > 60000L) {
	            windowStart = rateStart = now;
	            bytesInWindow = 0L;
	        }
	        if (lastActivity <= 0L) {
	            return -1L;
	        }
	        if (now - rateStart <= 0L) {
	            return 0L;
	        }
	        if (bytesInWindow < 0L) {
	            bytesInWindow = 0L;
	        }
	        // Bytes per second since rateStart; for example, 30000 bytes over 1500 ms give 20000.
	        return (long)(bytesInWindow / ((now - rateStart) / 1000d));
	    }
	}

	/// <summary>
	/// Hooks that throw NotSupportedException must be overridden by a subclass before the paths
	/// that call them are used.
	/// </summary>
	protected virtual bool IsReadable() {
	    throw new System.NotSupportedException();
	}

	protected virtual void OnReceiveReset() {
	    throw new System.NotSupportedException();
	}

	protected virtual void OnSendReset() {
	    throw new System.NotSupportedException();
	}

	public virtual void OnStartReceive() {
	    throw new System.NotSupportedException();
	}

	public virtual void SendToHandler(byte[] data, int offset, int count, int flags, bool blocking) {
	    throw new System.NotSupportedException();
	}

	/// <summary>
	/// The remaining hooks do nothing by default.
	/// </summary>
	public virtual void OnClosed(ExceptionFormatter error) {
	}

	public virtual void OnFailed(ExceptionFormatter error) {
	}

	public virtual void OnDataReceived(byte[] data, bool complete) {
	}

	public virtual void OnErrorRaised(ExceptionFormatter error) {
	}

	public virtual void OnDisconnected() {
	}

	public virtual void OnWouldBlock() {
	}

	public virtual void SendBuffered(int count, byte[] data) {
	}

	/**
	 * Stores data in the buffer.
	 * @return Number of bytes actually stored.
	 */
	public int WriteToBuffer(byte[] data, int offset, int count) {
	    // Stores only what fits contiguously, so the result can be less than count and the caller
	    // must write the rest later.
	    int stored = System.Math.Min(count, this.GetFreeSpace());
	    System.Array.Copy(data, offset, this.buffer, this.writePos, stored);
	    // Logged as script step 1, the same code CommitWrite uses for received bytes.
	    context.WriteScriptStep(1, data, offset, stored);
	    this.writePos = this.WrapIndex(this.writePos, stored);
	    this.ScheduleFlush();
	    return stored;
	}

	/// <summary>
	/// pendingCount changes only after SendToHandler returns, and SendPending later passes it to
	/// SendBuffered.
	/// </summary>
	public void SendWithCount(byte[] data, int offset, int count, int flags, int newPendingCount) {
	    SendToHandler(data, offset, count, flags, true);
	    pendingCount = newPendingCount;
	}

	public void SendPending(byte[] data) {
	    SendBuffered(pendingCount, data);
	}

	public void OnProtocolError(ExceptionFormatter error) {
	}

	public void OnIdle() {
	}

	/// <summary>
	/// Drops the handler and sets useBuffer so the next CommitWrite moves tempBuffer data into the
	/// ring. Threads waiting on SyncRoot are woken.
	/// </summary>
	public void ResetHandler(bool final) {
	    lock (SyncRoot) {
	        useBuffer = true;
	        hasStaleBuffer = false;
	        handler = null;
	        ThreadUtil.PulseAll(SyncRoot);
	    }
	    // With closeAfterFlush set, a final reset moves connState to 2, so ProcessBuffer ends the
	    // connection once the buffer drains.
	    if (final && closeAfterFlush) {
	        connState = 2;
	    }
	}

	public void NotifyContext() {
	    context.WaitRemainingTime();
	}

	public ConnectionHandler GetHandler() {
	    return handler;
	}

	public void SetCloseAfterFlush(bool value) {
	    closeAfterFlush = value;
	}

	public bool IsCloseAfterFlush() {
	    return closeAfterFlush;
	}

	public void SetKeepOpen(bool value) {
	    this.keepOpen = value;
	}

	public bool IsKeepOpen() {
	    return this.keepOpen;
	}

	/// <summary>
	/// The socket stays blocking while a handler is attached, and DetachHandler restores
	/// blockingMode.
	/// </summary>
	public void AttachHandler(ConnectionHandler newHandler) {
	    currentSocket.Blocking = true;
	    tempBuffer = new byte[20480];
	    // Before any data has arrived, the handler's first receive is read from the ring at
	    // readStart; after that, tempBuffer is used.
	    hasStaleBuffer = !this.hasData;
	    useBuffer = false;
	    handler = newHandler;
	    handler.Attach(this);
	    // If data was already received, isProcessing is cleared and OnStartReceive is called
	    // directly.
	    if (this.hasData) {
	        isProcessing = false;
	        this.OnStartReceive();
	    }
	}

	public void DetachHandler() {
	    lock (SyncRoot) {
	        if (handler != null) {
	            // With keepOpen, the handler is only reset, and the loop below waits until
	            // something such as ResetHandler drops it; otherwise it is dropped here with
	            // useBuffer set.
	            if (this.keepOpen) {
	                handler.Reset();
	            } else {
	                handler = null;
	                useBuffer = true;
	                hasStaleBuffer = false;
	            }
	        }
	        while (handler != null) {
	            context.WaitRemainingTime();
	        }
	    }
	    if (currentSocket != null) {
	        currentSocket.Blocking = blockingMode;
	    }
	}

	public bool HasData() {
	    return this.hasData;
	}

	public void SetHasData(bool value) {
	    this.hasData = value;
	}


    }
}
