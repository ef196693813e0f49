namespace SqlFunctions
{
    internal sealed class Http2Session
    {
        private HttpClient client = null;

        private HeaderTable encoderTable = new HeaderTable();

        private HeaderTable decoderTable = new HeaderTable();

        private Http2Stream stream = null;

        private bool prefaceSent = false;

        private int nextStreamId = 1;

        private int headerTableSize = 4096;

        private int enablePush = 0;

        private int maxConcurrentStreams = 100;

        private int initialWindowSize = 2097152;

        private int windowSize = 65535;

        private int maxFrameSize = 16384;

        private int maxHeaderListSize = 32768;

        public int ConnectionWindow = 65535;

        public int ReceiveWindow = 65535;

        private string authority = "";

        public HeaderTable GetEncoderTable()
        {
            HeaderTable result = this.encoderTable;
            return result;
        }

        public HeaderTable GetDecoderTable()
        {
            HeaderTable result = this.decoderTable;
            return result;
        }

        public int GetRemoteMaxStreams()
        {
            int result = this.client.tN();
            return result;
        }

        public int GetHeaderTableSize()
        {
            int result = this.headerTableSize;
            return result;
        }

        public int GetEnablePush()
        {
            int result = this.enablePush;
            return result;
        }

        public int GetInitialWindowSize()
        {
            int result = this.initialWindowSize;
            return result;
        }

        public int GetWindowSize()
        {
            int result = this.windowSize;
            return result;
        }

        public int GetMaxFrameSize()
        {
            int result = this.maxFrameSize;
            return result;
        }

        public string GetAuthority()
        {
            string result = this.authority;
            return result;
        }

        public void SetHeaderTableSize(int value)
        {
            this.headerTableSize = value;
        }

        public void SetEnablePush(int value)
        {
            this.enablePush = value;
        }

        public void SetMaxConcurrentStreams(int value)
        {
            this.maxConcurrentStreams = value;
        }

        public void SetInitialWindowSize(int value)
        {
            this.initialWindowSize = value;
        }

        public void SetWindowSize(int value)
        {
            this.windowSize = value;
        }

        public void SetMaxFrameSize(int value)
        {
            this.maxFrameSize = value;
        }

        public void SetMaxHeaderListSize(int value)
        {
            this.maxHeaderListSize = value;
        }

        public void SetAuthority(string value)
        {
            this.authority = value;
        }

        public bool IsPrefaceSent()
        {
            bool result = this.prefaceSent;
            return result;
        }

        internal Http2Session(HttpClient client)
        {
            this.client = client;
            this.ResetState();
        }

        public void Detach()
        {
            this.client = null;
        }

        public void ResetState()
        {
            this.stream = null;
            this.encoderTable.W();
            this.decoderTable.W();
            this.headerTableSize = 4096;
            this.enablePush = 0;
            this.maxConcurrentStreams = 100;
            this.windowSize = 65535;
            this.maxHeaderListSize = 32768;
            this.prefaceSent = false;
            this.nextStreamId = 1;
            this.ConnectionWindow = 65535;
        }

        public void SendPreface()
        {
            this.client.h("PRI * HTTP/2.0\r\n\r\nSM\r\n\r\n");
            SettingsFrame settings = new SettingsFrame();
            settings.SetMaxConcurrentStreams(this.maxConcurrentStreams);
            settings.SetFlags(this.initialWindowSize);
            this.SendFrame(settings.Serialize());
            WindowUpdateFrame windowUpdate = new WindowUpdateFrame();
            windowUpdate.SetWindowSizeIncrement(this.initialWindowSize);
            this.SendFrame(windowUpdate.Serialize());
            this.ConnectionWindow += this.initialWindowSize;
            this.prefaceSent = true;
        }

        public void StartStream(HeaderList headers, bool endStream)
        {
            this.stream = new Http2Stream(this);
            this.stream.G(this.nextStreamId);
            this.stream.r(headers, endStream);
            this.nextStreamId += 2;
        }

        public void ReceiveData(byte[] data, int offset, int count, bool endStream)
        {
            bool noSession = this.stream == null || this.stream.b() == null;
            if (!noSession)
            {
                this.stream.S(data, offset, count, endStream);
            }
        }

        public void EndStream()
        {
            bool noSession = this.stream == null || this.stream.b() == null;
            if (!noSession)
            {
                this.stream.S();
            }
        }

        public void ResetSession()
        {
            this.ResetState();
        }

        public void CloseConnection()
        {
            this.client.ee();
        }

        public void SendStreamData(byte[] data, int count, bool endStream)
        {
            bool noSession = this.stream == null || this.stream.b() == null;
            if (!noSession)
            {
                this.stream.x(data, count, endStream);
            }
        }

        public void SendFrame(byte[] frame)
        {
            this.client.C(frame);
        }

        public void SendDataFrame(byte[] data, int offset, int count, int streamId)
        {
            ((FirewallTcpClient)this.client).SendChunked(data, offset, count, streamId);
        }

        public void LogMessage(int level, object message)
        {
            this.client.F(level, message);
        }

        public void LogInfo(string message, string category)
        {
            this.client.Bq(message, category);
        }

        public void LogWarning(string message, string category)
        {
            this.client.Bl(message, category);
        }
    }
}
