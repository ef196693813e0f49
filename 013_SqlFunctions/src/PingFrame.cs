/*
 * Builds and parses HTTP/2 PING frames (type 6). The whole payload is opaque data exchanged
 * between the peers, and flag 1 marks an acknowledgement.
 */
using System;
namespace SqlFunctions {
    internal sealed class PingFrame : Http2Frame {
        private byte[] opaqueData = null;
        
        /// <param name="value">
        /// A byte[]
        /// </param>
        public void SetOpaqueData(byte[] value) {
            opaqueData = value;
        }
        
        /// <returns>
        /// A System.byte[]
        /// </returns>
        public byte[] GetOpaqueData() {
            byte[] value = opaqueData;
            return value;
        }
        
        /// <returns>
        /// A System.Boolean
        /// </returns>
        public bool IsAck() {
            bool value = (GetFlags() & 1) == 1;
            return value;
        }
        
        /// <summary>
        /// Sets the ACK flag (1) on top of any existing flags. This method hides
        /// Http2Frame.GetPayload, so Deserialize must call base.GetPayload() to reach the parsed
        /// payload.
        /// </summary>
        public void GetPayload() {
            SetFlags(GetFlags() | 1);
        }
        
        /// <returns>
        /// A System.byte[]
        /// </returns>
        public override byte[] Serialize() {
            ByteBuffer2 buffer = new ByteBuffer2();
            // The opaque data becomes the entire payload before base.Serialize writes the header.
            buffer.s(opaqueData);
            SetFrameType(6);
            SetPayload(buffer.B());
            return base.Serialize();
        }
        
        /// <param name="frame">
        /// A byte[]
        /// </param>
        public override void Deserialize(byte[] frame) {
            base.Deserialize(frame);
            ByteBuffer2 buffer = new ByteBuffer2(base.GetPayload());
            opaqueData = buffer.L();
        }
    }
}
