namespace SqlFunctions {
    /* HTTP/2 SETTINGS frame class. */
    internal sealed class SettingsFrame2: Http2Frame2 {
        /* Fields. */
        private int headerTableSize = -0x01;
        private int enablePush = -0x01;
        private int maxConcurrentStreams = -0x01;
        private int initialWindowSize = -0x01;
        private int maxFrameSize = -0x01;
        private int maxHeaderListSize = -0x01;

        /* Methods. */
        /* Creates the finished frame and returns it. */
        public override byte[] Serialize() {
            ByteBuffer4 buffer = new ByteBuffer4();
            if (this.headerTableSize != -0x01) {
                buffer.WriteUInt16(0x01);
                buffer.WriteInt32(this.headerTableSize);
            }
            if (this.enablePush != -0x01) {
                buffer.WriteUInt16(0x02);
                buffer.WriteInt32(this.enablePush);
            }
            if (this.maxConcurrentStreams != -0x01) {
                buffer.WriteUInt16(0x03);
                buffer.WriteInt32(this.maxConcurrentStreams);
            }
            if (this.initialWindowSize != -0x01) {
                buffer.WriteUInt16(0x04);
                buffer.WriteInt32(this.initialWindowSize);
            }
            if (this.maxFrameSize != -0x01) {
                buffer.WriteUInt16(0x05);
                buffer.WriteInt32(this.maxFrameSize);
            }
            if (this.maxHeaderListSize != -0x01) {
                buffer.WriteUInt16(0x06);
                buffer.WriteInt32(this.maxHeaderListSize);
            }
            this.SetFrameType(0x04);
            this.SetPayload(buffer.ToArray());
            byte[] frame = base.Serialize();
            return frame;
        }

        /* Receives the specified byte string and divides and reads it as a SETTINGS frame. */
        public override void Deserialize(byte[] data) {
            base.Deserialize(data);
            ByteBuffer4 buffer = new ByteBuffer4(this.GetPayload());
            while (buffer.GetRemaining() > 0x00) {
                int identifier = buffer.ReadInt16();
                int setting = identifier;
                switch (setting) {
                case 0x01:
                    this.headerTableSize = buffer.ReadInt32();
                    break;
                case 0x02:
                    this.enablePush = buffer.ReadInt32();
                    break;
                case 0x03:
                    this.maxConcurrentStreams = buffer.ReadInt32();
                    break;
                case 0x04:
                    this.initialWindowSize = buffer.ReadInt32();
                    break;
                case 0x05:
                    this.maxFrameSize = buffer.ReadInt32();
                    break;
                case 0x06:
                    this.maxHeaderListSize = buffer.ReadInt32();
                    break;
                default:
                    buffer.ReadInt32();
                    break;
                }
            }
        }

        /* Getters and Setters. */
        public int GetHeaderTableSize() { return this.headerTableSize; }
        public int GetEnablePush() { return this.enablePush; }
        public int GetMaxConcurrentStreams() { return this.maxConcurrentStreams; }
        public int GetMaxFrameSize() { return this.maxFrameSize; }
        public int GetMaxHeaderListSize() { return this.maxHeaderListSize; }

        public void SetMaxConcurrentStreams(int value) { this.maxConcurrentStreams = value; }
        public void SetInitialWindowSize(int value) { this.initialWindowSize = value; }

        /* Methods. */
        /* Determine the value of the flag. */
        public bool IsAck() {
            bool result = (((GetFlags() & 0x01) == 0x01) ? true : false);
            return result;
        }

        /* Set a flag. */
        public void SetAck() {
            this.SetFlags(GetFlags() | 0x01);
        }
    }
}
