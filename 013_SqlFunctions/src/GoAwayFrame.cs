/*
 * Serializes and parses HTTP/2 GOAWAY frames (type 7). Their payload is a 4-byte last stream id, a
 * 4-byte error code and optional trailing debug bytes. The payload is assembled before
 * Http2Frame.Serialize writes the header, and it is parsed only after Http2Frame.Deserialize has
 * split it out.
 */
namespace SqlFunctions {
    internal sealed class GoAwayFrame : Http2Frame {
        private int lastStreamId = 0;
        
        private int errorCode = 0;
        
        private byte[] debugData = null;
        
        /// <returns>
        /// A System.byte[]
        /// </returns>
        public override byte[] Serialize() {
            ByteBuffer2 buffer = new ByteBuffer2();
            buffer.qq(lastStreamId);
            buffer.qq(errorCode);
            if(debugData != null)
            {
                buffer.s(debugData);
            }
            SetFrameType(7);
            SetPayload(buffer.B());
            return base.Serialize();
        }
        
        /// <param name="frame">
        /// A byte[]
        /// </param>
        public override void Deserialize(byte[] frame) {
            base.Deserialize(frame);
            ByteBuffer2 buffer = new ByteBuffer2(GetPayload());
            lastStreamId = buffer.c();
            errorCode = buffer.c();
            // debugData is replaced only when buffer.s() is positive after the two fields.
            // Otherwise it keeps its previous value, which is null on a fresh frame.
            if(buffer.s() > 0)
            {
                debugData = buffer.L();
            }
        }
    }
}
