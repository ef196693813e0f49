namespace SqlFunctions {
    /* HTTP/2 connection session. */
    internal sealed class Http2Session {
        /* Fields. */
        private HttpRequestEngine engine = null;
        private HeaderTable encodeTable = new HeaderTable();
        private HeaderTable decodeTable = new HeaderTable();
        private StatusCodeText stream = null;
        private bool prefaceSent = false;
        private int nextStreamId = 1;
        private int headerTableSize = -1;
        private int enablePush = -1;
        private int maxConcurrentStreams = -1;
        private int initialWindowSize = -1;
        private int connectionWindow = -1;
        private int maxFrameSize = -1;
        private int maxHeaderListSize = -1;
        public int ConnectionReceiveWindow = 65535;
        public int ConnectionSendWindow = 65535;
        private string authority = "";

        /* Constructor. */
        internal Http2Session(HttpRequestEngine requestEngine) {
            this.engine = requestEngine;
            this.ResetSettings();
        }

        /* Methods. */
        /* Reset the connection settings to their defaults. */
        public void ResetSettings() {
            this.stream = null;
            this.encodeTable.Reset();
            this.decodeTable.Reset();
            this.headerTableSize = 4096;
            this.enablePush = 0;
            this.maxConcurrentStreams = 100;
            this.initialWindowSize = 65535;
            this.connectionWindow = 65535;
            this.maxFrameSize = 16384;
            this.maxHeaderListSize = 32768;
            this.prefaceSent = false;
            this.nextStreamId = 1;
            this.ConnectionReceiveWindow = 65535;
            this.ConnectionSendWindow = 65535;
        }

        /* Send the client connection preface, a SETTINGS frame and a WINDOW_UPDATE frame. */
        public void SendPreface() {
            ((TransferSession)this.engine).GetLength("PRI * HTTP/2.0\r\n\r\nSM\r\n\r\n");
            SettingsFrame2 settings = new SettingsFrame2();
            settings.SetMaxConcurrentStreams(this.maxConcurrentStreams);
            settings.SetInitialWindowSize(this.initialWindowSize);
            this.SendBytes(settings.Serialize());
            WindowUpdateFrame2 windowUpdate = new WindowUpdateFrame2();
            windowUpdate.SetWindowSizeIncrement(this.initialWindowSize);
            this.SendBytes(windowUpdate.Serialize());
            this.ConnectionReceiveWindow += this.initialWindowSize;
            this.prefaceSent = true;
        }

        /* Open a new stream for the given headers. */
        public void OpenStream(AttributeList headers, bool endStream) {
            this.stream = new StatusCodeText(this);
            this.stream.SetStreamId(this.nextStreamId);
            this.stream.OpenStream(headers, endStream);
            this.nextStreamId += 2;
        }

        /* Pass received data to the current stream. */
        public void ReceiveData(byte[] buffer, int offset, int count, bool endStream) {
            if (this.stream != null && this.stream.GetSession() != null) {
                this.stream.ReceiveData(buffer, offset, count, endStream);
            }
        }

        /* End the current stream. */
        public void EndStream() {
            if (this.stream != null && this.stream.GetSession() != null) {
                this.stream.EndStream();
            }
        }

        /* Reset the session. */
        public void Reset() {
            this.ResetSettings();
        }

        /* Wait on the transport. */
        public void FlushTransport() {
            this.engine.WaitForTimeout();
        }

        /* Send data on the current stream. */
        public void SendStreamData(byte[] data, int length, bool endStream) {
            if (this.stream != null && this.stream.GetSession() != null) {
                this.stream.SendStreamData(data, length, endStream);
            }
        }

        /* Write the specified data to the HTTP connection socket. */
        public void SendBytes(byte[] data) {
            this.engine.SendBytes(data);
        }

        /* Write the specified data to the HTTP connection socket. */
        public void SendRaw(byte[] data, int offset, int length, int mode) {
            this.engine.SendBytes(data, offset, length, mode);
        }

        /* Forward an event to the transport. */
        public void NotifyTransport(int eventId, object eventData) {
            this.engine.HandleEvent(eventId, eventData);
        }

        /* Forward a log entry to the transport. */
        public void AddTransportHeader(string name, string value) {
            this.engine.Log(name, value);
        }

        /* Forward a log message to the transport. */
        public void TraceTransport(string name, string value) {
            this.engine.LogMessage(name, value);
        }

        /* Getters and Setters. */
        public HeaderTable GetEncodeTable() { return this.encodeTable; }
        public HeaderTable GetDecodeTable() { return this.decodeTable; }

        public int GetTransportStatus() { return this.engine.GetLogLevel(); }

        public int GetEnablePush() { return this.enablePush; }
        public int GetInitialWindowSize() { return this.initialWindowSize; }
        public int GetConnectionWindow() { return this.connectionWindow; }
        public int GetMaxFrameSize() { return this.maxFrameSize; }

        public string GetAuthority() { return this.authority; }

        public void SetHeaderTableSize(int value) { this.headerTableSize = value; }
        public void SetEnablePush(int value) { this.enablePush = value; }
        public void SetMaxConcurrentStreams(int value) { this.maxConcurrentStreams = value; }
        public void SetConnectionWindow(int value) { this.connectionWindow = value; }
        public void SetMaxFrameSize(int value) { this.maxFrameSize = value; }
        public void SetMaxHeaderListSize(int value) { this.maxHeaderListSize = value; }

        public void SetAuthority(string value) { this.authority = value; }

        public bool IsPrefaceSent() { return this.prefaceSent; }
    }
}
