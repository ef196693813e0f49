namespace SqlFunctions {
    /* HTTP/2 DATA frame class. */
    internal sealed class DataFrame2: Http2Frame2 {
        /* Fields. */
        private int padLength = 0x00;
        private byte[] data = null;

        /* Methods. */
        /* Set a data string. */
        public void SetData(byte[] buffer, int offset, int length) {
            this.data = new byte[length];
            if (length > 0x00) {
                ArrayHelper.Copy(buffer, offset, this.data, 0x00, length);
            }
        }

        /* Creates the finished frame and returns it. */
        public override byte[] Serialize() {
            ByteBuffer4 buffer = new ByteBuffer4();
            if (this.padLength > 0x00) {
                buffer.WriteByte((byte)this.padLength);
                this.SetFlags(GetFlags() | 0x08);
            }
            buffer.WriteBytes(this.data);
            if (this.padLength > 0x00) {
                buffer.WriteBytes(new byte[this.padLength]);
            }
            this.SetFrameType(0x00);
            this.SetPayload(buffer.ToArray());
            byte[] frame = base.Serialize();
            return frame;
        }

        /* Receives the specified byte string and divides and reads it as a DATA frame. */
        public override void Deserialize(byte[] frame) {
            base.Deserialize(frame);
            ByteBuffer4 buffer = new ByteBuffer4(this.GetPayload());
            int length = this.GetPayloadLength();
            if ((GetFlags() & 0x08) == 0x08) {
                this.padLength = buffer.ReadByte() & 0xFF;
                length = length - 0x01 - this.padLength;
                if (GetPadLength() >= GetPayloadLength()) {
                    throw new TlsException(0x01, "PROTOCOL_ERROR: Receive Data Frame with PadLength " + GetPadLength() + " more than dataLen " + length + ".");
                }
            }
            this.data = buffer.ReadBytes(length);
        }

        /* Getters and Setters. */
        public int GetPadLength() { return this.padLength; }
        public byte[] GetData() { return this.data; }

        /* Methods. */
        /* Determine the value of the flag. */
        public bool IsEndStream() {
            bool result = (((GetFlags() & 0x01) == 0x01) ? true : false);
            return result;
        }

        /* Set a flag. */
        public void MarkEndStream() {
            this.SetFlags(GetFlags() | 0x01);
        }
    }
}
