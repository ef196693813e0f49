/*
 * Encodes and decodes HTTP/2 HEADERS frames (type 1), along with the HPACK integer and
 * header-field formats that the CONTINUATION and PUSH_PROMISE frames also call into. Serialize
 * wraps optional padding and priority fields around a header block that EncodeHeaders builds from
 * the context's X list and ckj table. Deserialize strips those fields after the base class has
 * parsed the frame header, then runs DecodeHeaders over the remaining block. EncodeInteger and
 * DecodeInteger handle the prefixed integer form used for indexes and string lengths, and
 * ReadString reads one length-prefixed string that may be Huffman-coded.
 */
using System;
namespace SqlFunctions {
    internal sealed class HeadersFrame : Http2Frame {
        /// <summary>
        /// Chooses whether EncodeHeaders writes literal names and values Huffman-coded (the
        /// default) or as raw bytes.
        /// </summary>
        private bool useHuffman = true;
        
        private int padLength = 0;
        
        private int weight = 0;
        
        private int streamDependency = 0;
        
        private ObjectList headers = new ObjectList();
        
        private HpackContext context = null;
        
        public HeadersFrame(HpackContext context) {
            this.context = context;
        }
        
        /// <param name="value">
        /// A boolean
        /// </param>
        public void SetUseHuffman(bool value) {
            useHuffman = value;
        }
        
        public ObjectList GetHeaders() {
            ObjectList value = headers;
            return value;
        }
        
        /// <returns>
        /// A System.Boolean
        /// </returns>
        public bool GetFlags() {
            // Tests flag bit 1, END_STREAM. This method hides Http2Frame.GetFlags, which is why
            // the other members here call base.GetFlags() to get the raw flag bits.
            bool value = (base.GetFlags() & 1) == 1;
            return value;
        }
        
        /// <returns>
        /// A System.Boolean
        /// </returns>
        public bool IsEndHeaders() {
            bool value = (base.GetFlags() & 4) == 4;
            return value;
        }
        
        /// <returns>
        /// A System.Boolean
        /// </returns>
        public bool HasPriority() {
            // Flag 32 is PRIORITY. When it is set, a 4-byte stream dependency and a 1-byte weight
            // come before the header block in both Serialize and Deserialize.
            bool value = (base.GetFlags() & 32) == 32;
            return value;
        }
        
        public void SetEndStream() {
            SetFlags(base.GetFlags() | 1);
        }
        
        public void SetEndHeaders() {
            SetFlags(base.GetFlags() | 4);
        }
        
        /// <returns>
        /// A System.Boolean
        /// </returns>
        /// <param name="name">
        /// A System.String
        /// </param>
        public static bool IsConnectionHeader(string name) {
            // Returns true if StringSlicer.t accepts name against any entry of connectionHeaders.
            // These are connection-specific fields, which HTTP/2 does not allow in a header list.
            int index = 0;
            while(index < connectionHeaders.Length)
            {
                if(StringSlicer.t(name, connectionHeaders[index]))
                {
                    return true;
                }
                index++;
            }
            return false;
        }
        
        /// <returns>
        /// A System.byte[]
        /// </returns>
        public override byte[] Serialize() {
            ByteBuffer2 buffer = new ByteBuffer2();
            // Padding flag 8 is set only when padding is used, and it must be set before
            // base.Serialize writes the flag byte.
            if(padLength > 0)
            {
                buffer.B(padLength);
                SetFlags(base.GetFlags() | 8);
            }
            if(HasPriority())
            {
                buffer.qq(streamDependency);
                buffer.B(weight);
            }
            // The header block is rebuilt from context.X on every call, using context.ckj for
            // index lookups.
            buffer.s(EncodeHeaders(useHuffman, context.X, context.ckj));
            if(padLength > 0)
            {
                // The padding bytes are all zero and follow the header block.
                buffer.s(new byte[padLength]);
            }
            SetFrameType(1);
            SetPayload(buffer.B());
            return base.Serialize();
        }
        
        /// <param name="frame">
        /// A byte[]
        /// </param>
        public override void Deserialize(byte[] frame) {
            base.Deserialize(frame);
            ByteBuffer2 buffer = new ByteBuffer2(this.GetPayload());
            if((base.GetFlags() & 8) == 8)
            {
                // The pad length is one unsigned byte and must be smaller than the whole payload;
                // for example, a 10-byte payload allows at most 9.
                padLength = buffer.p() & 255;
                if(padLength >= GetPayloadLength())
                {
                    throw new ExceptionFormatter(1, "PROTOCOL_ERROR: Received HeadersFrame has padLength greater than dataLength");
                }
            }
            if(HasPriority())
            {
                streamDependency = buffer.c();
                weight = buffer.p() & 255;
            }
            byte[] headerBlock = buffer.L();
            // headerBlock still ends with the padding, so decoding stops padLength bytes before
            // its end. For example, a 20-byte block with pad length 4 decodes its first 16 bytes,
            // and a pad length above 20 is rejected here.
            if(padLength > headerBlock.Length)
            {
                throw new ExceptionFormatter(1, "PROTOCOL_ERROR: Received HeadersFrame has padLength greater than dataLength");
            }
            this.headers = DecodeHeaders(headerBlock, 0, headerBlock.Length - padLength, context.ckj);
        }
        
        /// <returns>
        /// A System.byte[]
        /// </returns>
        /// <param name="value">
        /// A int
        /// </param>
        /// <param name="prefixBits">
        /// A int
        /// </param>
        public static byte[] EncodeInteger(int value, int prefixBits) {
            ByteBuffer output = new ByteBuffer();
            // maxPrefix is the largest value that fits in the prefix bits, e.g. 31 for 5 bits.
            // Values below it take one byte, but a value equal to it still needs the continuation
            // form: 31 becomes 31, 0.
            int maxPrefix = (1 << prefixBits) - 1;
            if(value < maxPrefix)
            {
                output.dY((int)(byte)(value & 255));
            }
            else
            {
                output.dY((int)(byte)(maxPrefix & 255));
                value -= maxPrefix;
                // Each continuation byte carries 7 bits, least significant first, with bit 128 set
                // while more bytes follow. For example, 1337 with a 5-bit prefix gives 31, then
                // 1306 % 128 + 128 = 154, then 1306 / 128 = 10.
                while(value >= 128)
                {
                    output.dY((int)(byte)(value % 128 + 128 & 255));
                    value /= 128;
                }
                output.dY((int)(byte)(value & 255));
            }
            // The bits above the prefix are left clear in the first byte, so callers OR in their
            // representation flags such as 128 or 64 afterwards.
            return output.h();
        }
        
        public static int DecodeInteger(ByteBuffer2 buffer, int prefixBits) {
            int maxPrefix = (1 << prefixBits) - 1;
            // The first byte is masked to its prefix bits, so any representation flag bits in it
            // do not leak into the value.
            int value = buffer.p() & 255 & maxPrefix;
            if(value >= maxPrefix)
            {
                int shift = 0;
                int current;
                do
                {
                    // Shifts run 0, 7, 14, 21, 28, so at most five continuation bytes are
                    // accepted. Decoding 31, 154, 10 with a 5-bit prefix gives 31 + 26 + 10 * 128
                    // = 1337.
                    if(shift > 28)
                    {
                        throw new ExceptionFormatter(1, "COMPRESSION_ERROR: Received header block integer is too large.");
                    }
                    current = buffer.p() & 255;
                    long next = value + (long)(current & 127) * (1L << shift);
                    // Summing in a long catches totals past int.MaxValue before the cast, so they
                    // raise COMPRESSION_ERROR instead of wrapping.
                    if(next > int.MaxValue)
                    {
                        throw new ExceptionFormatter(1, "COMPRESSION_ERROR: Received header block integer is too large.");
                    }
                    value = (int)next;
                    shift += 7;
                } while((current & 128) == 128);
            }
            return value;
        }
        
        /// <returns>
        /// A System.byte[]
        /// </returns>
        /// <param name="useHuffman">
        /// A boolean
        /// </param>
        public static byte[] EncodeHeaders(bool useHuffman, ObjectList headers, HeaderTable table) {
            ByteBuffer2 buffer = new ByteBuffer2();
            for(int index = 0; index < headers.GetCount(); index++)
            {
                // Names are lower-cased before lookup because HTTP/2 requires lower-case field
                // names.
                string name = ((HeaderField)headers.GetItem(index)).x().ToLower();
                string value = ((HeaderField)headers.GetItem(index)).V();
                // The table is also the decode table, so only its static entries (1 to 61) are
                // the same for the peer. Its dynamic entries are the peer's, never referenced here.
                int tableIndex = table.J(new HeaderField(name, value));
                // On a full name and value match, the indexed representation is written: a 7-bit
                // index with the high bit set.
                if(tableIndex != -1 && tableIndex <= 61)
                {
                    byte[] encoded = EncodeInteger(tableIndex, 7);
                    encoded[0] |= 128;
                    buffer.s(encoded);
                }
                else
                {
                    // Without a full match, a literal with incremental indexing (flag 64) is
                    // written. When the name alone is found in the static range, its index goes in
                    // the 6-bit prefix.
                    tableIndex = table.N(name);
                    if(tableIndex != -1 && tableIndex <= 61)
                    {
                        byte[] encoded = EncodeInteger(tableIndex, 6);
                        encoded[0] |= 64;
                        buffer.s(encoded);
                    }
                    else
                    {
                        // A lone 64 byte stands for name index 0, which means the name follows as
                        // a literal string.
                        buffer.D((byte)64);
                        if(useHuffman)
                        {
                            byte[] huffmanBytes = Huffman.s(name);
                            int length = huffmanBytes.Length;
                            byte[] encoded = EncodeInteger(length, 7);
                            // Bit 128 on a string length marks the string as Huffman-coded; the
                            // non-Huffman branch leaves it clear.
                            encoded[0] |= 128;
                            buffer.s(encoded);
                            buffer.D(huffmanBytes, 0, length);
                        }
                        else
                        {
                            byte[] encoded = EncodeInteger(name.Length, 7);
                            buffer.s(encoded);
                            buffer.s(Utf8Encoder.xt(name));
                        }
                    }
                    // The value is always written as a literal string, however the name was
                    // encoded.
                    if(useHuffman)
                    {
                        byte[] huffmanBytes = Huffman.s(value);
                        int length = huffmanBytes.Length;
                        byte[] encoded = EncodeInteger(length, 7);
                        encoded[0] |= 128;
                        buffer.s(encoded);
                        buffer.D(huffmanBytes, 0, length);
                    }
                    else
                    {
                        byte[] encoded = EncodeInteger(value.Length, 7);
                        buffer.s(encoded);
                        buffer.s(Utf8Encoder.xt(value));
                    }
                }
            }
            return buffer.B();
        }
        
        private static string ReadString(ByteBuffer2 buffer) {
            // The Huffman flag is the high bit of the first byte. DecodeInteger then reads the
            // length from the low 7 bits of that same byte.
            int first = buffer.f(buffer.O());
            bool huffman = (first & 128) == 128;
            int length = DecodeInteger(buffer, 7);
            // An oversized length is rejected with COMPRESSION_ERROR before buffer.qf is called.
            if(length > buffer.s())
            {
                throw new ExceptionFormatter(1, "COMPRESSION_ERROR: Received header string length exceeds the header block.");
            }
            if(huffman)
            {
                return Huffman.I(buffer.qf(length));
            }
            else
            {
                return Utf8Encoder.xU(buffer.qf(length));
            }
        }
        
        /// <summary>
        /// The loop runs while buffer.O() + offset is below end, so bytes from end onward, such as
        /// padding, are never parsed. Each pass handles one representation, chosen by the high bits
        /// of its first byte.
        /// </summary>
        public static ObjectList DecodeHeaders(byte[] block, int offset, int end, HeaderTable table) {
            ObjectList result = new ObjectList();
            ByteBuffer2 buffer = new ByteBuffer2(block);
            while(buffer.O() + offset < end)
            {
                int tableIndex = 0;
                string name = "";
                string value = "";
                int first = buffer.f(buffer.O());
                // A first byte of the form 1xxxxxxx is an indexed field: both name and value come
                // from the table at a 7-bit index.
                if((first & 128) == 128)
                {
                    tableIndex = DecodeInteger(buffer, 7);
                    name = table.p(tableIndex).x();
                    value = table.p(tableIndex).V();
                }
                else if((first & 64) == 64)
                {
                    // A first byte of the form 01xxxxxx is a literal with incremental indexing. A
                    // nonzero 6-bit index names the field, while exactly 64 means a literal name
                    // follows. Only this form passes the decoded pair to table.c.
                    if(first != 64)
                    {
                        tableIndex = DecodeInteger(buffer, 6);
                        name = table.p(tableIndex).x();
                    }
                    else
                    {
                        buffer.p();
                        name = ReadString(buffer);
                    }
                    value = ReadString(buffer);
                    table.c(name, value);
                }
                else if((first & 32) == 32)
                {
                    // A first byte of the form 001xxxxx is a dynamic table size update. Its 5-bit
                    // integer is consumed and ignored, and continue skips adding a field.
                    DecodeInteger(buffer, 5);
                    continue;
                }
                else if((first & 16) == 16)
                {
                    // A first byte of the form 0001xxxx is a literal never indexed. It uses a
                    // 4-bit name index, or a literal name when the byte is exactly 16, and the
                    // pair is not handed to the table.
                    if(first != 16)
                    {
                        tableIndex = DecodeInteger(buffer, 4);
                        name = table.p(tableIndex).x();
                    }
                    else
                    {
                        buffer.p();
                        name = ReadString(buffer);
                    }
                    value = ReadString(buffer);
                }
                else if((first & 240) == 0)
                {
                    // A first byte of the form 0000xxxx is a literal without indexing, laid out
                    // like the never-indexed form.
                    if(first != 0)
                    {
                        tableIndex = DecodeInteger(buffer, 4);
                        name = table.p(tableIndex).x();
                    }
                    else
                    {
                        buffer.p();
                        name = ReadString(buffer);
                    }
                    value = ReadString(buffer);
                }
                // Every representation except the size update adds exactly one HeaderField, in
                // block order.
                result.Add(new HeaderField(name, value));
            }
            return result;
        }
        
        /// <summary>
        /// These are the names IsConnectionHeader matches against; all entries are lower-case.
        /// </summary>
        private static string[] connectionHeaders = new string[]{"connection", "keep-alive", "proxy-connection", "te", "transfer-encoding", "upgrade"
        };
    }
}
