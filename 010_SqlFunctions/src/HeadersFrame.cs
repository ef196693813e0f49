using System;

namespace SqlFunctions
{
    internal sealed class HeadersFrame : Frame
    {
        private bool useHuffman = true;

        private int padLength = 0;

        private int weight = 0;

        private int streamDependency = 0;

        private HeaderList headers = new HeaderList();

        private Http2Stream stream = null;

        public void SetUseHuffman(bool value)
        {
            this.useHuffman = value;
        }

        public HeaderList GetHeaders()
        {
            HeaderList result = this.headers;
            return result;
        }

        public bool IsEndStream()
        {
            bool result = (this.GetFlags() & 1) == 1;
            return result;
        }

        public bool IsEndHeaders()
        {
            bool result = (this.GetFlags() & 4) == 4;
            return result;
        }

        public bool HasPriority()
        {
            bool result = (this.GetFlags() & 32) == 32;
            return result;
        }

        public void MarkEndStream()
        {
            this.SetFlags(this.GetFlags() | 1);
        }

        public void GetPayload()
        {
            this.SetFlags(this.GetFlags() | 4);
        }

        public HeadersFrame(Http2Stream stream)
        {
            this.stream = stream;
        }

        public static bool IsConnectionSpecific(string name, string value)
        {
            for (int index = 0; index < HeadersFrame.ConnectionHeaders.Length; index++)
            {
                bool result;
                bool listed = StringHelper.CK(name, HeadersFrame.ConnectionHeaders[index]);
                if (listed)
                {
                    result = true;
                    return result;
                }
                bool teNotTrailers = StringHelper.CK(name, "te") && !StringHelper.CK(value, "trailers");
                if (teNotTrailers)
                {
                    result = true;
                    return result;
                }
            }
            bool none = false;
            return none;
        }

        public override byte[] Serialize()
        {
            PacketBuffer buffer = new PacketBuffer();
            bool padded = this.padLength > 0;
            if (padded)
            {
                buffer.WriteByteFromInt(this.padLength);
                this.SetFlags(this.GetFlags() | 8);
            }
            bool priority = this.HasPriority();
            if (priority)
            {
                buffer.WriteUInt32(this.streamDependency);
                buffer.WriteByteFromInt(this.weight);
            }
            buffer.WriteBytes(HeadersFrame.EncodeHeaders(this.useHuffman, this.stream.L, this.stream.b().GetEncoderTable(), this.stream.b().GetAuthority()));
            bool writePadding = this.padLength > 0;
            if (writePadding)
            {
                buffer.WriteBytes(new byte[this.padLength]);
            }
            this.SetFrameType(1);
            this.SetPayload(buffer.ToArray());
            byte[] result = base.Serialize();
            return result;
        }

        public override void Deserialize(byte[] frame)
        {
            base.Deserialize(frame);
            PacketBuffer buffer = new PacketBuffer(base.GetPayload());
            bool padded = (this.GetFlags() & 8) == 8;
            if (padded)
            {
                this.padLength = (int)(buffer.ReadByte() & 255);
                bool tooLong = this.padLength >= base.GetPayloadLength();
                if (tooLong)
                {
                    throw new CryptoException(1, "PROTOCOL_ERROR: Received HeadersFrame has padLength greater than dataLength");
                }
            }
            bool priority = this.HasPriority();
            if (priority)
            {
                this.streamDependency = buffer.ReadUInt32();
                this.weight = (int)(buffer.ReadByte() & 255);
            }
            byte[] block = buffer.ReadRemaining();
            if (this.padLength > block.Length)
            {
                throw new CryptoException(1, "PROTOCOL_ERROR: Received HeadersFrame has padLength greater than dataLength");
            }
            this.headers = HeadersFrame.DecodeHeaders(block, 0, block.Length - this.padLength, this.stream);
        }

        public static byte[] EncodeInteger(int value, int prefixBits)
        {
            ByteBuffer3 output = new ByteBuffer3();
            int limit = (1 << prefixBits) - 1;
            bool fitsPrefix = value < limit;
            byte[] result;
            if (!fitsPrefix)
            {
                output.AppendByte((byte)(limit & 255));
                value -= limit;
                while (value >= 128)
                {
                    output.AppendByte((byte)(value % 128 + 128 & 255));
                    value /= 128;
                }
                output.AppendByte((byte)(value & 255));
            }
            else
            {
                output.AppendByte((byte)(value & 255));
            }
            result = output.GetBytes();
            return result;
        }

        public static int DecodeInteger(PacketBuffer buffer, int prefixBits)
        {
            int limit = (1 << prefixBits) - 1;
            int value = (int)(buffer.ReadByte() & 255 & (byte)limit);
            int next;
            int result;
            bool extended = value >= limit;
            if (!extended)
            {
                result = value;
            }
            else
            {
                int shift = 0;
                long total = value;
                do
                {
                    if (shift > 28)
                    {
                        throw new CryptoException(9, "COMPRESSION_ERROR: HPACK integer exceeds the supported range.");
                    }
                    next = (int)(buffer.ReadByte() & 255);
                    total += (long)(next & 127) << shift;
                    if (total > int.MaxValue)
                    {
                        throw new CryptoException(9, "COMPRESSION_ERROR: HPACK integer exceeds the supported range.");
                    }
                    shift += 7;
                }
                while ((next & 128) == 128);
                value = (int)total;
                result = value;
            }
            return result;
        }

        public static byte[] EncodeHeaders(bool huffman, HeaderList headers, HeaderTable table, string sensitiveNames)
        {
            string[] sensitive = (sensitiveNames.Length > 0) ? StringHelper.K(sensitiveNames, ",", true) : new string[0];
            PacketBuffer buffer = new PacketBuffer();
            for (int i = 0; i < headers.F(); i++)
            {
                bool isSensitive = false;
                string name = ((HeaderField)headers.K(i)).W().ToLower();
                string value = ((HeaderField)headers.K(i)).T();
                for (int j = 0; j < sensitive.Length; j++)
                {
                    bool matches = StringHelper.CK(name, sensitive[j]);
                    if (matches)
                    {
                        isSensitive = true;
                        break;
                    }
                }
                int index = table.l(new HeaderField(name, value));
                bool fullMatch = index != -1;
                if (fullMatch)
                {
                    byte[] encoded = HeadersFrame.EncodeInteger(index, 7);
                    encoded[0] |= 128;
                    buffer.WriteBytes(encoded);
                }
                else
                {
                    index = table.b(name);
                    bool nameMatch = index != -1;
                    if (nameMatch)
                    {
                        byte[] encoded = null;
                        bool withoutIndexing = isSensitive;
                        if (withoutIndexing)
                        {
                            encoded = HeadersFrame.EncodeInteger(index, 4);
                            encoded[0] &= 15;
                        }
                        else
                        {
                            encoded = HeadersFrame.EncodeInteger(index, 6);
                            encoded[0] |= 64;
                        }
                        buffer.WriteBytes(encoded);
                    }
                    else
                    {
                        bool withoutIndexing = isSensitive;
                        if (withoutIndexing)
                        {
                            buffer.WriteByte(0);
                        }
                        else
                        {
                            buffer.WriteByte(64);
                        }
                        bool useHuffmanName = huffman;
                        if (useHuffmanName)
                        {
                            byte[] packed = Huffman.K(name);
                            int length = packed.Length;
                            byte[] encoded = HeadersFrame.EncodeInteger(length, 7);
                            encoded[0] |= 128;
                            buffer.WriteBytes(encoded);
                            buffer.WriteBytesRange(packed, 0, length);
                        }
                        else
                        {
                            byte[] encoded = HeadersFrame.EncodeInteger(name.Length, 7);
                            buffer.WriteBytes(encoded);
                            buffer.WriteBytes(StringHelper.tG(name));
                        }
                    }
                    bool useHuffmanValue = huffman;
                    if (useHuffmanValue)
                    {
                        byte[] packed = Huffman.K(value);
                        int length = packed.Length;
                        byte[] encoded = HeadersFrame.EncodeInteger(length, 7);
                        encoded[0] |= 128;
                        buffer.WriteBytes(encoded);
                        buffer.WriteBytesRange(packed, 0, length);
                    }
                    else
                    {
                        byte[] encoded = HeadersFrame.EncodeInteger(value.Length, 7);
                        buffer.WriteBytes(encoded);
                        buffer.WriteBytes(StringHelper.tG(value));
                    }
                    bool addToTable = !isSensitive;
                    if (addToTable)
                    {
                        table.S(name, value);
                        table.U(4096);
                    }
                }
            }
            byte[] result = buffer.ToArray();
            return result;
        }

        private static string DecodeString(PacketBuffer buffer)
        {
            int first = buffer.GetByteAt(buffer.GetPosition());
            bool isHuffman = (first & 128) == 128;
            int length = HeadersFrame.DecodeInteger(buffer, 7);
            bool decodeHuffman = isHuffman;
            string result;
            if (decodeHuffman)
            {
                result = Huffman.G(buffer.ReadBytes(length));
            }
            else
            {
                result = StringHelper.ty(buffer.ReadBytes(length));
            }
            return result;
        }

        public static HeaderList DecodeHeaders(byte[] block, int offset, int end, Http2Stream stream)
        {
            HeaderTable table = stream.b().GetDecoderTable();
            HeaderList headers = new HeaderList();
            PacketBuffer buffer = new PacketBuffer(block);
            while (buffer.GetPosition() + offset < end)
            {
                int index = 0;
                string name = "";
                string value = "";
                int first = buffer.GetByteAt(buffer.GetPosition());
                bool indexed = (first & 128) == 128;
                if (indexed)
                {
                    index = HeadersFrame.DecodeInteger(buffer, 7);
                    name = table.I(index).W();
                    value = table.I(index).T();
                }
                else
                {
                    bool incremental = (first & 64) == 64;
                    if (incremental)
                    {
                        bool indexedName = first != 64;
                        if (indexedName)
                        {
                            index = HeadersFrame.DecodeInteger(buffer, 6);
                            name = table.I(index).W();
                        }
                        else
                        {
                            buffer.ReadByte();
                            name = HeadersFrame.DecodeString(buffer);
                        }
                        value = HeadersFrame.DecodeString(buffer);
                        table.S(name, value);
                        table.U(stream.b().GetHeaderTableSize());
                    }
                    else
                    {
                        bool neverIndexed = (first & 240) == 16;
                        if (neverIndexed)
                        {
                            bool indexedName = first != 16;
                            if (indexedName)
                            {
                                index = HeadersFrame.DecodeInteger(buffer, 4);
                                name = table.I(index).W();
                            }
                            else
                            {
                                buffer.ReadByte();
                                name = HeadersFrame.DecodeString(buffer);
                            }
                            value = HeadersFrame.DecodeString(buffer);
                        }
                        else
                        {
                            bool withoutIndexing = (first & 15) == first;
                            if (withoutIndexing)
                            {
                                bool indexedName = first != 0;
                                if (indexedName)
                                {
                                    index = HeadersFrame.DecodeInteger(buffer, 4);
                                    name = table.I(index).W();
                                }
                                else
                                {
                                    buffer.ReadByte();
                                    name = HeadersFrame.DecodeString(buffer);
                                }
                                value = HeadersFrame.DecodeString(buffer);
                            }
                            else
                            {
                                bool sizeUpdate = (first & 32) == 32;
                                if (sizeUpdate)
                                {
                                    int size = HeadersFrame.DecodeInteger(buffer, 5);
                                    if (size > 4096)
                                    {
                                        throw new CryptoException(9, "COMPRESSION_ERROR: HPACK dynamic table size update " + size + " exceeds the advertised limit.");
                                    }
                                    stream.b().SetHeaderTableSize(size);
                                    table.U(size);
                                    stream.b().LogInfo("HTTP/2 Headers frame received. SETTINGS_HEADER_TABLE_SIZE : " + size + ".", "Info");
                                    continue;
                                }
                            }
                        }
                    }
                }
                headers.Add(new HeaderField(name, value));
            }
            return headers;
        }

        private static string[] ConnectionHeaders = new string[]
        {
            "connection",
            "keep-alive",
            "proxy-connection",
            "transfer-encoding",
            "upgrade"
        };
    }
}
