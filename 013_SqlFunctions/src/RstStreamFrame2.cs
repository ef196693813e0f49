namespace SqlFunctions {
    /* HTTP/2 RST_STREAM frame class. */
    internal sealed class RstStreamFrame2: Http2Frame2 {
        /* Fields. */
        private int errorCode = 0x00;

        /* Methods. */
        /* Set the error code. */
        public new void SetFlags(int code) {
            this.errorCode = code;
        }

        /* Creates the finished frame and returns it. */
        public override byte[] Serialize() {
            ByteBuffer4 buffer = new ByteBuffer4();
            buffer.WriteInt32(this.errorCode);
            SetFrameType(0x03);
            SetPayload(buffer.ToArray());
            byte[] frame = base.Serialize();
            return frame;
        }

        /* Receives the specified byte string and divides and reads it as a RST_STREAM frame. */
        public override void Deserialize(byte[] data) {
            base.Deserialize(data);
            ByteBuffer4 buffer = new ByteBuffer4(GetPayload());
            this.errorCode = buffer.ReadInt32();
        }

        /* Getters and Setters. */
        public new int GetPayloadLength() { return this.errorCode; }
    }
}
