namespace SqlFunctions {
    /* HTTP/2 common frame class. */
    internal class Http2Frame2 {
        /* Fields. */
        private int payloadLength = 0x00;
        private int frameType = 0x00;
        private int flags = 0x00;
        private int streamId = 0x00;
        private byte[] payload = null;

        /* Methods. */
        /* Creates the finished frame and returns it. */
        public virtual byte[] Serialize() {
            ByteBuffer4 buffer = new ByteBuffer4();
            buffer.WriteInt24(0);
            buffer.WriteByte((byte)this.frameType);
            buffer.WriteByte((byte)this.flags);
            buffer.WriteInt32(this.streamId);
            if (this.payload != null) {
                buffer.WriteBytes(this.payload);
            }
            buffer.SetInt24At(0, ((this.payload == null) ? 0 : this.payload.Length));
            byte[] frame = buffer.ToArray();
            return frame;
        }

        /* Receives the specified byte string and divides and reads it as a frame. */
        public virtual void Deserialize(byte[] data) {
            ByteBuffer4 buffer = new ByteBuffer4(data);
            this.payloadLength = buffer.ReadInt24();
            this.frameType = buffer.ReadByte() & 0xFF;
            this.flags = buffer.ReadByte() & 0xFF;
            this.streamId = buffer.ReadInt32();
            this.payload = buffer.ReadBytes(this.payloadLength);
        }

        /* Getters and Setters. */
        public int GetPayloadLength() { return this.payloadLength; }
        public int GetFlags() { return this.flags; }
        public int GetStreamId() { return this.streamId; }
        public byte[] GetPayload() { return this.payload; }

        public void SetFrameType(int value) { this.frameType = value; }
        public void SetFlags(int value) { this.flags = value; }
        public void SetStreamId(int value) { this.streamId = value; }
        public void SetPayload(byte[] value) { this.payload = value; }
    }
}
