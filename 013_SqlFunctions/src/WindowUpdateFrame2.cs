namespace SqlFunctions {
    /* HTTP/2 WINDOW_UPDATE frame class. */
    internal sealed class WindowUpdateFrame2: Http2Frame2 {
        /* Fields. */
        private int windowSizeIncrement = 0x00;

        /* Methods. */
        /* Set WINDOW_UPDATE in increase size. */
        public void SetWindowSizeIncrement(int increment) {
            this.windowSizeIncrement = increment;
        }

        /* Creates the finished frame and returns it. */
        public override byte[] Serialize() {
            ByteBuffer4 buffer = new ByteBuffer4();
            buffer.WriteInt32(this.windowSizeIncrement);
            SetFrameType(0x08);
            SetPayload(buffer.ToArray());
            byte[] frame = base.Serialize();
            return frame;
        }

        /* Receives the specified byte string and divides and reads it as a WINDOW_UPDATE frame. */
        public override void Deserialize(byte[] data) {
            base.Deserialize(data);
            ByteBuffer4 buffer = new ByteBuffer4(this.GetPayload());
            this.windowSizeIncrement = buffer.ReadInt32();
        }

        /* Getters and Setters. */
        public int GetWindowSizeIncrement() { return this.windowSizeIncrement; }
    }
}
