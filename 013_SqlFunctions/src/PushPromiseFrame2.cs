namespace SqlFunctions {
    /* HTTP/2 PUSH_PROMISE frame class. */
    internal sealed class PushPromiseFrame2: Http2Frame2 {
        /* Fields. */
        private int padLength = 0x00;
        private int promisedStreamId = 0x00;
        private byte[] headerBlock = null;
        private AttributeList promisedHeaders = new AttributeList();
        private StatusCodeText stream = null;

        /* Constructor. */
        public PushPromiseFrame2(StatusCodeText owner) {
            this.stream = owner;
        }

        /* Methods. */
        /* Creates the finished frame and returns it. */
        public override byte[] Serialize() {
            ByteBuffer4 buffer = new ByteBuffer4();
            if (this.padLength > 0x00) {
                buffer.WriteByteValue(this.padLength);
                this.SetFlags(GetFlags() | 0x08);
            }
            buffer.WriteInt32(this.promisedStreamId);
            buffer.WriteBytes(this.headerBlock);
            if (this.padLength > 0x00) {
                buffer.WriteBytes(new byte[this.padLength]);
            }
            this.SetFrameType(0x05);
            this.SetPayload(buffer.ToArray());
            byte[] frame = base.Serialize();
            return frame;
        }

        /* Receives the specified byte string and divides and reads it as a PUSH_PROMISE frame. */
        public override void Deserialize(byte[] data) {
            base.Deserialize(data);
            ByteBuffer4 buffer = new ByteBuffer4(this.GetPayload());
            int length = this.GetPayloadLength();
            if ((this.GetFlags() & 0x08) == 0x08) {
                this.padLength = buffer.ReadByte() & 0xFF;
                length = length - 0x01 - this.padLength;
            }
            if (length < 0x04) {
                throw new TlsException(0x01, "PROTOCOL_ERROR: Received PushPromiseFrame has padLength " + this.padLength + " too large for payloadLength " + this.GetPayloadLength() + ".");
            }
            this.promisedStreamId = buffer.ReadInt32();
            this.headerBlock = buffer.ReadBytes(length - 0x04);
            this.promisedHeaders = HeadersFrame2.DecodeHeaders(this.headerBlock, 0x00, this.headerBlock.Length, this.stream.GetSession().GetDecodeTable());
        }

        /* Getters and Setters. */
        public AttributeList GetPromisedHeaders() { return this.promisedHeaders; }

        /* Methods. */
        /* Determine the value of the flag. */
        public bool IsEndHeaders() {
            bool result = (((this.GetFlags() & 0x04) == 0x04) ? true : false);
            return result;
        }
    }
}
