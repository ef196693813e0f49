/*
 * Serializes and parses HTTP/2 WINDOW_UPDATE frames (type 8), whose payload is one 4-byte window
 * size increment. The stream id inherited from Http2Frame decides whether it applies to one stream
 * or, when it is 0, to the whole connection.
 */
using System;
namespace SqlFunctions {
    internal sealed class WindowUpdateFrame : Http2Frame {
        private int windowSizeIncrement = 0;
        
        /// <param name="value">
        /// A int
        /// </param>
        public void SetWindowSizeIncrement(int value) {
            windowSizeIncrement = value;
        }
        
        /// <returns>
        /// A System.Int32
        /// </returns>
        public int GetWindowSizeIncrement() {
            int value = windowSizeIncrement;
            return value;
        }
        
        /// <returns>
        /// A System.byte[]
        /// </returns>
        public override byte[] Serialize() {
            ByteBuffer2 buffer = new ByteBuffer2();
            // The increment is the whole payload and is written before base.Serialize adds the
            // header.
            buffer.qq(windowSizeIncrement);
            SetFrameType(8);
            SetPayload(buffer.B());
            return base.Serialize();
        }
        
        /// <param name="frame">
        /// A byte[]
        /// </param>
        public override void Deserialize(byte[] frame) {
            base.Deserialize(frame);
            ByteBuffer2 buffer = new ByteBuffer2(GetPayload());
            windowSizeIncrement = buffer.c();
        }
    }
}
