/*
 * Base class for HTTP/2 frames. It owns the fields of the 9-byte frame header (24-bit payload
 * length, type, flags, 4-byte stream id) and the raw payload. Subclasses follow one pattern. Their
 * Serialize first fills the payload, type and flags through the setters, then calls this Serialize
 * to put the header in front. Their Deserialize calls this Deserialize first, so the flags and
 * payload are ready before they parse the payload further.
 */
using System;
namespace SqlFunctions {
    internal class Http2Frame {
        
        /// <returns>
        /// A System.Int32
        /// </returns>
        public int GetPayloadLength() {
            int value = payloadLength;
            return value;
        }
        
        /// <returns>
        /// A System.Int32
        /// </returns>
        public int GetFlags() {
            int value = flags;
            return value;
        }
        
        /// <returns>
        /// A System.Int32
        /// </returns>
        public int GetStreamId() {
            int value = streamId;
            return value;
        }
        
        /// <returns>
        /// A System.byte[]
        /// </returns>
        public byte[] GetPayload() {
            byte[] value = payload;
            return value;
        }
        
        /// <param name="value">
        /// A int
        /// </param>
        public void SetFrameType(int value) {
            frameType = value;
        }
        
        /// <param name="value">
        /// A int
        /// </param>
        public void SetFlags(int value) {
            flags = value;
        }
        
        /// <param name="value">
        /// A int
        /// </param>
        public void SetStreamId(int value) {
            streamId = value;
        }
        
        /// <param name="value">
        /// A byte[]
        /// </param>
        public void SetPayload(byte[] value) {
            payload = value;
        }
        
        /// <returns>
        /// A System.byte[]
        /// </returns>
        public virtual byte[] Serialize() {
            ByteBuffer2 buffer = new ByteBuffer2();
            // The header starts with the length field. The later U(0, ...) call is passed the
            // actual payload length, or 0 when payload is null.
            buffer.qG(0);
            buffer.D((byte)frameType);
            buffer.D((byte)flags);
            buffer.qq(streamId);
            if(payload != null)
            {
                buffer.s(payload);
            }
            buffer.U(0, payload == null ? 0 : payload.Length);
            return buffer.B();
        }
        
        /// <param name="frame">
        /// A byte[]
        /// </param>
        public virtual void Deserialize(byte[] frame) {
            ByteBuffer2 buffer = new ByteBuffer2(frame);
            payloadLength = buffer.V();
            // The frame must hold the 9 header bytes plus the declared payload, so a 20-byte frame
            // accepts a payload length of at most 11. Negative lengths are rejected as well.
            if(payloadLength < 0 || payloadLength > frame.Length - 9)
            {
                throw new ExceptionFormatter(1, "FRAME_SIZE_ERROR: Received frame has payload length " + payloadLength
                     + " larger than the available data.");
            }
            frameType = buffer.p() & 255;
            flags = buffer.p() & 255;
            streamId = buffer.c();
            payload = buffer.qf(payloadLength);
        }
        
        /// <summary>
        /// Only Deserialize sets this field; Serialize takes the length from payload instead.
        /// </summary>
        private int payloadLength = 0;
        
        private int frameType = 0;
        
        private int flags = 0;
        
        private int streamId = 0;
        
        private byte[] payload = null;
        
        public Http2Frame() {
        }
    }
}
