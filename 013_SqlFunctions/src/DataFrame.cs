/*
 * Builds and parses HTTP/2 DATA frames (type 0), whose payload holds application bytes with
 * optional padding. CopyData or Deserialize fill the data field. Serialize lays out the pad-length
 * byte, the data and zero padding, then hands off to Http2Frame.Serialize for the 9-byte header.
 * Deserialize runs the other way round, letting the base class parse the header first so the flags
 * and payload length are known before padding is stripped.
 */
using System;
namespace SqlFunctions {
    internal sealed class DataFrame : Http2Frame {
        
        /// <param name="source">
        /// A byte[]
        /// </param>
        public void CopyData(byte[] source, int offset, int length) {
            // A fresh array is allocated even for length 0, so GetData then returns an empty array
            // and not null. A negative length makes the allocation throw.
            data = new byte[length];
            if(length > 0)
            {
                SystemUtil.CopyArray(source, offset, data, 0, length);
            }
        }
        
        /// <returns>
        /// A System.Int32
        /// </returns>
        public int GetPadLength() {
            int value = padLength;
            return value;
        }
        
        /// <returns>
        /// A System.byte[]
        /// </returns>
        public byte[] GetData() {
            byte[] value = data;
            return value;
        }
        
        /// <returns>
        /// A System.Boolean
        /// </returns>
        public bool IsEndStream() {
            bool value = (GetFlags() & 1) == 1;
            return value;
        }
        
        public void SetEndStream() {
            SetFlags(GetFlags() | 1);
        }
        
        /// <returns>
        /// A System.byte[]
        /// </returns>
        public override byte[] Serialize() {
            ByteBuffer2 buffer = new ByteBuffer2();
            // The padding flag (8) is set only when padding is present. It must be set before
            // base.Serialize writes the flag byte into the header.
            if(padLength > 0)
            {
                buffer.D((byte)padLength);
                SetFlags(GetFlags() | 8);
            }
            buffer.s(data);
            if(padLength > 0)
            {
                buffer.s(new byte[padLength]);
            }
            SetFrameType(0);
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
                // Example: a 10-byte payload with pad length 3 leaves 10 - 1 - 3 = 6 data bytes.
                // The check below keeps this at 0 or more: pad 9 gives 0, and pad 10 is rejected.
                dataLength = dataLength - 1 - padLength;
                if(GetPadLength() >= GetPayloadLength())
                {
                    throw new ExceptionFormatter(1, "PROTOCOL_ERROR: Receive Data Frame with PadLength " + GetPadLength()
                         + " more than dataLen " + dataLength + ".");
                }
            }
            data = buffer.qf(dataLength);
        }
        
        private int padLength = 0;
        
        private byte[] data = null;
        
        public DataFrame() {
        }
    }
}
