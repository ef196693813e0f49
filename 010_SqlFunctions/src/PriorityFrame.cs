namespace SqlFunctions
{
	internal sealed class PriorityFrame : Frame
	{
		private int streamDependency = 0;

		private int weight = 0;

		public override byte[] Serialize()
		{
			PacketBuffer buffer = new PacketBuffer();
			buffer.WriteUInt32(this.streamDependency);
			buffer.WriteByte((byte)this.weight);
			this.SetFrameType(2);
			this.SetPayload(buffer.ToArray());
			byte[] result = base.Serialize();
			return result;
		}

		public override void Deserialize(byte[] frame)
		{
			base.Deserialize(frame);
			PacketBuffer buffer = new PacketBuffer(base.GetPayload());
			this.streamDependency = buffer.ReadUInt32();
			this.weight = (int)(buffer.ReadByte() & 255);
		}
	}
}
