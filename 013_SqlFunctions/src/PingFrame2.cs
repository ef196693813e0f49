namespace SqlFunctions {
    /* HTTP/2 PING frame class. */
    internal sealed class PingFrame2: Http2Frame2 {
        /* Fields. */
        private byte[] opaqueData = null;

        /* Methods. */
        /* Set arbitrary data. */
        public void SetOpaqueData(byte[] data) {
            this.opaqueData = data;
        }

        /* Creates the finished frame and returns it. */
        public override byte[] Serialize() {
            ByteBuffer4 buffer = new ByteBuffer4();
            buffer.WriteBytes(this.opaqueData);
            this.SetFrameType(0x06);
            this.SetPayload(buffer.ToArray());
            byte[] frame = base.Serialize();
            return frame;
        }

        /* Receives the specified byte string and divides and reads it as a PING frame. */
        public override void Deserialize(byte[] data) {
            base.Deserialize(data);
            ByteBuffer4 buffer = new ByteBuffer4(this.GetPayload());
            this.opaqueData = buffer.ReadRemainingBytes();
        }

        /* Getters and Setters. */
        public byte[] GetOpaqueData() { return this.opaqueData; }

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
