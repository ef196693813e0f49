namespace SqlFunctions
{
    internal sealed class RstStreamFrame : Frame
    {
        private int errorCode = 0;

        public void SetErrorCode(int value)
        {
            this.errorCode = value;
        }

        public int GetErrorCode()
        {
            int result = this.errorCode;
            return result;
        }

        public override byte[] Serialize()
        {
            PacketBuffer buffer = new PacketBuffer();
            buffer.WriteUInt32(this.errorCode);
            this.SetFrameType(3);
            this.SetPayload(buffer.ToArray());
            byte[] result = base.Serialize();
            return result;
        }

        public override void Deserialize(byte[] frame)
        {
            base.Deserialize(frame);
            PacketBuffer buffer = new PacketBuffer(base.GetPayload());
            this.errorCode = buffer.ReadUInt32();
        }
    }
}
