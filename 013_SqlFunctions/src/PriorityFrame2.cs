namespace SqlFunctions {
    /* HTTP/2 PRIORITY frame class. */
    internal sealed class PriorityFrame2: Http2Frame2 {
        /* Fields. */
        private int streamDependency = 0x00;
        private int weight = 0x00;

        /* Methods. */
        /* Creates the finished frame and returns it. */
        public override byte[] Serialize() {
            ByteBuffer4 buffer = new ByteBuffer4();
            buffer.WriteInt32(streamDependency);
            buffer.WriteByte((byte)weight);
            SetFrameType(0x02);
            SetPayload(buffer.ToArray());
            byte[] frame = base.Serialize();
            return frame;
        }

        /* Receives the specified byte string and divides and reads it as a PRIORITY frame. */
        public override void Deserialize(byte[] data) {
            base.Deserialize(data);
            ByteBuffer4 buffer = new ByteBuffer4(GetPayload());
            streamDependency = buffer.ReadInt32();
            weight = buffer.ReadByte() & 0xFF;
        }
    }
}
