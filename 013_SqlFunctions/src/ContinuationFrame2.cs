namespace SqlFunctions {
    /* HTTP/2 CONTINUATION frame class. */
    internal sealed class ContinuationFrame2: Http2Frame2 {
        /* Fields. */
        private byte[] headerBlock = null;
        private AttributeList headers = new AttributeList();
        private StatusCodeText stream = null;

        /* Constructor. */
        public ContinuationFrame2(StatusCodeText owner) {
            this.stream = owner;
        }

        /* Methods. */
        /* Creates the finished frame and returns it. */
        public override byte[] Serialize() {
            ByteBuffer4 buffer = new ByteBuffer4();
            buffer.WriteBytes(this.headerBlock);
            SetFrameType(0x09);
            SetPayload(buffer.ToArray());
            byte[] frame = base.Serialize();
            return frame;
        }

        /* Receives the specified byte string and divides and reads it as a CONTINUATION frame. */
        public override void Deserialize(byte[] data) {
            base.Deserialize(data);
            ByteBuffer4 buffer = new ByteBuffer4(GetPayload());
            this.headerBlock = buffer.ReadRemainingBytes();
            this.headers = HeadersFrame2.DecodeHeaders(this.headerBlock, 0x00, GetPayloadLength(), this.stream.GetSession().GetDecodeTable());
        }

        /* Getters and Setters. */
        public AttributeList GetHeaders() { return this.headers; }

        /* Methods. */
        /* Determine the value of the flag. */
        public bool IsEndHeaders() {
            bool result = (((this.GetFlags() & 0x04) == 0x04) ? true : false);
            return result;
        }
    }
}
