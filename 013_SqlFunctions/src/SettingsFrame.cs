/*
 * Serializes and parses HTTP/2 SETTINGS frames (type 4), holding the six standard parameters as
 * ints in which -1 means absent. Serialize writes one 6-byte entry (a 2-byte identifier and a
 * 4-byte value) for each parameter that is not -1, in identifier order 1 to 6. When none is set,
 * the result is an empty frame, as an acknowledgement needs. Deserialize walks the payload entry
 * by entry, storing known identifiers and discarding the value of any other. Flag 1 marks an
 * acknowledgement.
 */
using System;
namespace SqlFunctions {
    internal sealed class SettingsFrame : Http2Frame {
        /// <summary>
        /// All six parameters share -1 as the not-set sentinel, so a parameter can never be sent
        /// with the value -1.
        /// </summary>
        private int headerTableSize = -1;
        
        private int enablePush = -1;
        
        private int maxConcurrentStreams = -1;
        
        private int initialWindowSize = -1;
        
        private int maxFrameSize = -1;
        
        private int maxHeaderListSize = -1;
        
        /// <returns>
        /// A System.Int32
        /// </returns>
        public int GetHeaderTableSize() {
            int value = headerTableSize;
            return value;
        }
        
        /// <returns>
        /// A System.Int32
        /// </returns>
        public int GetEnablePush() {
            int value = enablePush;
            return value;
        }
        
        /// <returns>
        /// A System.Int32
        /// </returns>
        public int GetMaxConcurrentStreams() {
            int value = maxConcurrentStreams;
            return value;
        }
        
        /// <returns>
        /// A System.Int32
        /// </returns>
        public int GetInitialWindowSize() {
            int value = initialWindowSize;
            return value;
        }
        
        /// <returns>
        /// A System.Int32
        /// </returns>
        public int GetMaxFrameSize() {
            int value = maxFrameSize;
            return value;
        }
        
        /// <returns>
        /// A System.Int32
        /// </returns>
        public int GetMaxHeaderListSize() {
            int value = maxHeaderListSize;
            return value;
        }
        
        /// <param name="value">
        /// A int
        /// </param>
        public void SetHeaderTableSize(int value) {
            headerTableSize = value;
        }
        
        /// <param name="value">
        /// A int
        /// </param>
        public void SetEnablePush(int value) {
            enablePush = value;
        }
        
        /// <param name="value">
        /// A int
        /// </param>
        public void SetMaxConcurrentStreams(int value) {
            maxConcurrentStreams = value;
        }
        
        /// <param name="value">
        /// A int
        /// </param>
        public void SetFlags(int value) {
            // Stores the initial window size, which Serialize writes under identifier 4; the frame
            // flags are left untouched.
            initialWindowSize = value;
        }
        
        /// <param name="value">
        /// A int
        /// </param>
        public void SetMaxFrameSize(int value) {
            maxFrameSize = value;
        }
        
        /// <param name="value">
        /// A int
        /// </param>
        public void SetMaxHeaderListSize(int value) {
            maxHeaderListSize = value;
        }
        
        /// <returns>
        /// A System.Boolean
        /// </returns>
        public bool IsAck() {
            bool value = (GetFlags() & 1) == 1;
            return value;
        }
        
        public void SetAck() {
            // Goes through the base setter because this class's own SetFlags writes
            // initialWindowSize and not the flag bits.
            base.SetFlags(GetFlags() | 1);
        }
        
        /// <returns>
        /// A System.byte[]
        /// </returns>
        public override byte[] Serialize() {
            ByteBuffer2 buffer = new ByteBuffer2();
            // Example: with only headerTableSize = 4096 and maxFrameSize = 16384 set, the payload
            // is 12 bytes: identifier 1 with 4096, then identifier 5 with 16384.
            if(headerTableSize != -1)
            {
                buffer.J(1);
                buffer.qq(headerTableSize);
            }
            if(enablePush != -1)
            {
                buffer.J(2);
                buffer.qq(enablePush);
            }
            if(maxConcurrentStreams != -1)
            {
                buffer.J(3);
                buffer.qq(maxConcurrentStreams);
            }
            if(initialWindowSize != -1)
            {
                buffer.J(4);
                buffer.qq(initialWindowSize);
            }
            if(maxFrameSize != -1)
            {
                buffer.J(5);
                buffer.qq(maxFrameSize);
            }
            if(maxHeaderListSize != -1)
            {
                buffer.J(6);
                buffer.qq(maxHeaderListSize);
            }
            SetFrameType(4);
            SetPayload(buffer.B());
            return base.Serialize();
        }
        
        /// <param name="frame">
        /// A byte[]
        /// </param>
        public override void Deserialize(byte[] frame) {
            base.Deserialize(frame);
            ByteBuffer2 buffer = new ByteBuffer2(GetPayload());
            // Entries are consumed until buffer.s() reaches 0. Parameters missing from the frame
            // keep their earlier values, which are -1 on a fresh object.
            while(buffer.s() > 0)
            {
                int identifier = buffer.D();
                switch(identifier)
                {
                    case 1:
                        headerTableSize = buffer.c();
                        break;
                    case 2:
                        enablePush = buffer.c();
                        break;
                    case 3:
                        maxConcurrentStreams = buffer.c();
                        break;
                    case 4:
                        initialWindowSize = buffer.c();
                        break;
                    case 5:
                        maxFrameSize = buffer.c();
                        break;
                    case 6:
                        maxHeaderListSize = buffer.c();
                        break;
                    // For unknown identifiers, the 4-byte value is read and dropped, which keeps
                    // the loop aligned on the next entry.
                    default:
                        buffer.c();
                        break;
                }
            }
        }
    }
}
