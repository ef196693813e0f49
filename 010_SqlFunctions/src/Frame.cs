namespace SqlFunctions
{
    internal class Frame
    {
        private int payloadLength = 0;

        private int frameType = 0;

        private int flags = 0;

        private int streamId = 0;

        private byte[] payload = null;

        public int GetPayloadLength()
        {
            int result = this.payloadLength;
            return result;
        }

        public int GetFlags()
        {
            int result = this.flags;
            return result;
        }

        public int GetStreamId()
        {
            int result = this.streamId;
            return result;
        }

        public byte[] GetPayload()
        {
            byte[] result = this.payload;
            return result;
        }

        public void SetFrameType(int value)
        {
            this.frameType = value;
        }

        public void SetFlags(int value)
        {
            this.flags = value;
        }

        public void SetStreamId(int value)
        {
            this.streamId = value;
        }

        public void SetPayload(byte[] value)
        {
            this.payload = value;
        }

        public virtual byte[] Serialize()
        {
            PacketBuffer buffer = new PacketBuffer();
            buffer.WriteUInt24(0);
            buffer.WriteByte((byte)this.frameType);
            buffer.WriteByte((byte)this.flags);
            buffer.WriteUInt32(this.streamId);
            bool hasPayload = this.payload != null;
            if (hasPayload)
            {
                buffer.WriteBytes(this.payload);
            }
            buffer.WriteUInt24At(0, (this.payload == null) ? 0 : this.payload.Length);
            byte[] result = buffer.ToArray();
            return result;
        }

        public virtual void Deserialize(byte[] data)
        {
            PacketBuffer buffer = new PacketBuffer(data);
            this.payloadLength = buffer.ReadUInt24();
            this.frameType = (int)(buffer.ReadByte() & 255);
            this.flags = (int)(buffer.ReadByte() & 255);
            this.streamId = buffer.ReadUInt32();
            this.payload = buffer.ReadBytes(this.payloadLength);
        }
    }
}
