namespace SqlFunctions
{
    internal sealed class DataFrame : Frame
    {
        private int padLength = 0;

        private byte[] data = null;

        public void SetDataBytes(byte[] source, int offset, int length)
        {
            this.data = new byte[length];
            bool hasData = length > 0;
            if (hasData)
            {
                HelperUtilities.CopyIfNonEmpty(source, offset, this.data, 0, length);
            }
        }

        public int GetPadLength()
        {
            int result = this.padLength;
            return result;
        }

        public byte[] GetData()
        {
            byte[] result = this.data;
            return result;
        }

        public bool IsEndStream()
        {
            bool result = (this.GetFlags() & 1) == 1;
            return result;
        }

        public void MarkEndStream()
        {
            this.SetFlags(this.GetFlags() | 1);
        }

        public override byte[] Serialize()
        {
            PacketBuffer buffer = new PacketBuffer();
            bool padded = this.padLength > 0;
            if (padded)
            {
                buffer.WriteByte((byte)this.padLength);
                this.SetFlags(this.GetFlags() | 8);
            }
            buffer.WriteBytes(this.data);
            bool writePadding = this.padLength > 0;
            if (writePadding)
            {
                buffer.WriteBytes(new byte[this.padLength]);
            }
            this.SetFrameType(0);
            this.SetPayload(buffer.ToArray());
            byte[] result = base.Serialize();
            return result;
        }

        public override void Deserialize(byte[] frame)
        {
            base.Deserialize(frame);
            PacketBuffer buffer = new PacketBuffer(base.GetPayload());
            int dataLength = base.GetPayloadLength();
            bool padded = (this.GetFlags() & 8) == 8;
            if (padded)
            {
                this.padLength = (int)(buffer.ReadByte() & 255);
                dataLength = dataLength - 1 - this.padLength;
                bool tooLong = this.GetPadLength() >= base.GetPayloadLength();
                if (tooLong)
                {
                    throw new CryptoException(1, "PROTOCOL_ERROR: Receive Data Frame with PadLength " + this.GetPadLength() + " more than dataLen " + dataLength + ".");
                }
            }
            this.data = buffer.ReadBytes(dataLength);
        }
    }
}
