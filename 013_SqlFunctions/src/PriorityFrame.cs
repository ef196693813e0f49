/*
 * Serializes and parses HTTP/2 PRIORITY frames (type 2). The 5-byte payload is a 4-byte stream
 * dependency followed by a 1-byte weight.
 */
namespace SqlFunctions {
    internal sealed class PriorityFrame : Http2Frame {
        private int streamDependency = 0;
        
        private int weight = 0;
        
        /// <returns>
        /// A System.byte[]
        /// </returns>
        public override byte[] Serialize() {
            ByteBuffer2 buffer = new ByteBuffer2();
            buffer.qq(streamDependency);
            buffer.D((byte)weight);
            SetFrameType(2);
            SetPayload(buffer.B());
            return base.Serialize();
        }
        
        /// <param name="frame">
        /// A byte[]
        /// </param>
        public override void Deserialize(byte[] frame) {
            base.Deserialize(frame);
            ByteBuffer2 buffer = new ByteBuffer2(GetPayload());
            streamDependency = buffer.c();
            // The weight is masked to the range 0 to 255, as an unsigned byte.
            weight = buffer.p() & 255;
        }
    }
}
