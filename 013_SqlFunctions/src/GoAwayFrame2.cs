namespace SqlFunctions {
    /* HTTP/2 GOAWAY frame class. */
    internal sealed class GoAwayFrame2: Http2Frame2 {
        /* Fields. */
        private int lastStreamId = 0x00;
        private int errorCode = 0x00;
        private byte[] debugData = null;

        /* Methods. */
        /* Creates the finished frame and returns it. */
        public override byte[] Serialize() {
            ByteBuffer4 buffer = new ByteBuffer4();
            buffer.WriteInt32(lastStreamId);
            buffer.WriteInt32(this.errorCode);
            if (this.debugData != null) {
                buffer.WriteBytes(this.debugData);
            }
            SetFrameType(0x07);
            SetPayload(buffer.ToArray());
            byte[] frame = base.Serialize();
            return frame;
        }

        /* Receives the specified byte string and divides and reads it as a GOAWAY frame. */
        public override void Deserialize(byte[] data) {
            base.Deserialize(data);
            ByteBuffer4 buffer = new ByteBuffer4(this.GetPayload());
            lastStreamId = buffer.ReadInt32();
            this.errorCode = buffer.ReadInt32();
            if (buffer.GetRemaining() > 0x00) {
                this.debugData = buffer.ReadRemainingBytes();
            }
        }
    }
}
