/*
 * Serializes and parses HTTP/2 RST_STREAM frames (type 3). The payload is a single 4-byte error
 * code, set through SetErrorCode or read by Deserialize once the base class has split out the
 * payload.
 */
using System;
namespace SqlFunctions {
    internal sealed class RstStreamFrame : Http2Frame {
        private int errorCode = 0;
        
        /// <param name="value">
        /// A int
        /// </param>
        public void SetErrorCode(int value) {
            errorCode = value;
        }
        
        /// <returns>
        /// A System.Int32
        /// </returns>
        public int GetErrorCode() {
            int value = errorCode;
            return value;
        }
        
        /// <returns>
        /// A System.byte[]
        /// </returns>
        public override byte[] Serialize() {
            ByteBuffer2 buffer = new ByteBuffer2();
            // The error code is the whole payload, so it is placed there before base.Serialize
            // writes the frame header and its length.
            buffer.qq(errorCode);
            SetFrameType(3);
            SetPayload(buffer.B());
            return base.Serialize();
        }
        
        /// <param name="frame">
        /// A byte[]
        /// </param>
        public override void Deserialize(byte[] frame) {
            base.Deserialize(frame);
            ByteBuffer2 buffer = new ByteBuffer2(GetPayload());
            errorCode = buffer.c();
        }
    }
}
