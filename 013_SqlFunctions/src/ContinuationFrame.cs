/*
 * Represents an HTTP/2 CONTINUATION frame (type 9), which carries a further fragment of a header
 * block. Deserialize first lets Http2Frame parse the 9-byte frame header, then decodes the whole
 * payload as HPACK through HeadersFrame.DecodeHeaders against the ckj table of the HpackContext
 * given to the constructor. Serialize works in the opposite order: it fills the payload before the
 * base class writes the header.
 */
using System;
namespace SqlFunctions {
    internal sealed class ContinuationFrame : Http2Frame {
        private byte[] headerBlock = null;
        
        private ObjectList headers = new ObjectList();
        
        private HpackContext context = null;
        
        public ContinuationFrame(HpackContext context) {
            this.context = context;
        }
        
        public ObjectList GetHeaders() {
            ObjectList value = headers;
            return value;
        }
        
        /// <returns>
        /// A System.Boolean
        /// </returns>
        public bool IsEndHeaders() {
            // Flag value 4 is END_HEADERS; while it is clear, more CONTINUATION frames follow for
            // the same header block.
            bool value = (GetFlags() & 4) == 4;
            return value;
        }
        
        /// <returns>
        /// A System.byte[]
        /// </returns>
        public override byte[] Serialize() {
            ByteBuffer2 buffer = new ByteBuffer2();
            buffer.s(headerBlock);
            SetFrameType(9);
            SetPayload(buffer.B());
            return base.Serialize();
        }
        
        /// <param name="frame">
        /// A byte[]
        /// </param>
        public override void Deserialize(byte[] frame) {
            base.Deserialize(frame);
            ByteBuffer2 buffer = new ByteBuffer2(GetPayload());
            headerBlock = buffer.L();
            headers = HeadersFrame.DecodeHeaders(headerBlock, 0, GetPayloadLength(), context.ckj);
        }
    }
}
