/*
 * Serializes and parses HTTP/2 PUSH_PROMISE frames (type 5): optional padding around a 4-byte
 * promised stream id and a header block. Deserialize strips the padding and the id after the base
 * class has parsed the frame header. It then decodes the block with HeadersFrame.DecodeHeaders
 * against the ckj table of the constructor's HpackContext.
 */
using System;
namespace SqlFunctions {
    internal sealed class PushPromiseFrame : Http2Frame {
        private int padLength = 0;
        
        private int promisedStreamId = 0;
        
        private byte[] headerBlock = null;
        
        private ObjectList headers = new ObjectList();
        
        private HpackContext context = null;
        
        public PushPromiseFrame(HpackContext context) {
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
            bool value = (GetFlags() & 4) == 4;
            return value;
        }
        
        /// <returns>
        /// A System.byte[]
        /// </returns>
        public override byte[] Serialize() {
            ByteBuffer2 buffer = new ByteBuffer2();
            if(padLength > 0)
            {
                buffer.B(padLength);
                SetFlags(GetFlags() | 8);
            }
            buffer.qq(promisedStreamId);
            buffer.s(headerBlock);
            if(padLength > 0)
            {
                buffer.s(new byte[padLength]);
            }
            SetFrameType(5);
            SetPayload(buffer.B());
            return base.Serialize();
        }
        
        /// <param name="frame">
        /// A byte[]
        /// </param>
        public override void Deserialize(byte[] frame) {
            base.Deserialize(frame);
            ByteBuffer2 buffer = new ByteBuffer2(GetPayload());
            int dataLength = GetPayloadLength();
            if((GetFlags() & 8) == 8)
            {
                padLength = buffer.p() & 255;
                // Example: a 20-byte payload with pad length 5 leaves 20 - 1 - 5 = 14 bytes, 4 for
                // the promised id and 10 for the header block.
                dataLength = dataLength - 1 - padLength;
            }
            // Fewer than 4 bytes left for the promised id is a PROTOCOL_ERROR. This includes the
            // negative counts that come from oversized pad lengths, such as 16 or more in a
            // 20-byte payload.
            if(dataLength < 4)
            {
                throw new ExceptionFormatter(1, "PROTOCOL_ERROR: Received PushPromiseFrame has padLength " + padLength
                     + " more than payload length " + GetPayloadLength() + ".");
            }
            promisedStreamId = buffer.c();
            headerBlock = buffer.qf(dataLength - 4);
            headers = HeadersFrame.DecodeHeaders(headerBlock, 0, headerBlock.Length, context.ckj);
        }
    }
}
