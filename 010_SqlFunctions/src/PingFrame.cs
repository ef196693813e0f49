namespace SqlFunctions
{
    internal sealed class PingFrame : Frame
    {
        private byte[] opaqueData = null;

        public void SetOpaqueData(byte[] value)
        {
            this.opaqueData = value;
        }

        public byte[] GetOpaqueData()
        {
            byte[] result = this.opaqueData;
            return result;
        }

        public bool IsAck()
        {
            bool result = (this.GetFlags() & 1) == 1;
            return result;
        }

        public void MarkAck()
        {
            this.SetFlags(this.GetFlags() | 1);
        }

        public override byte[] Serialize()
        {
            PacketBuffer buffer = new PacketBuffer();
            buffer.WriteBytes(this.opaqueData);
            this.SetFrameType(6);
            this.SetPayload(buffer.ToArray());
            byte[] result = base.Serialize();
            return result;
        }

        public override void Deserialize(byte[] frame)
        {
            base.Deserialize(frame);
            PacketBuffer buffer = new PacketBuffer(base.GetPayload());
            this.opaqueData = buffer.ReadRemaining();
        }
    }
}
