namespace SqlFunctions
{
    internal sealed class PushPromiseFrame : Frame
    {
        private int padLength = 0;

        private int promisedStreamId = 0;

        private byte[] headerBlock = null;

        private HeaderList headers = new HeaderList();

        private Http2Stream stream = null;

        public HeaderList GetHeaders()
        {
            HeaderList result = this.headers;
            return result;
        }

        public bool IsEndHeaders()
        {
            bool result = (this.GetFlags() & 4) == 4;
            return result;
        }

        public PushPromiseFrame(Http2Stream stream)
        {
            this.stream = stream;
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
            buffer.WriteUInt32(this.promisedStreamId);
            buffer.WriteBytes(this.headerBlock);
            bool writePadding = this.padLength > 0;
            if (writePadding)
            {
                buffer.WriteBytes(new byte[this.padLength]);
            }
            this.SetFrameType(5);
            this.SetPayload(buffer.ToArray());
            byte[] result = base.Serialize();
            return result;
        }

        public override void Deserialize(byte[] frame)
        {
            base.Deserialize(frame);
            PacketBuffer buffer = new PacketBuffer(base.GetPayload());
            int length = base.GetPayloadLength();
            bool padded = (this.GetFlags() & 8) == 8;
            if (padded)
            {
                this.padLength = (int)(buffer.ReadByte() & 255);
                length = length - 1 - this.padLength;
            }
            if (length < 4)
            {
                throw new CryptoException(1, "PROTOCOL_ERROR: Received PushPromiseFrame has padLength " + this.padLength + " more than dataLen " + base.GetPayloadLength() + ".");
            }
            this.promisedStreamId = buffer.ReadUInt32();
            this.headerBlock = buffer.ReadBytes(length - 4);
            this.headers = HeadersFrame.DecodeHeaders(this.headerBlock, 0, this.headerBlock.Length, this.stream);
        }
    }
}
