namespace SqlFunctions
{
	internal sealed class WindowUpdateFrame : Frame
	{
		private int windowSizeIncrement = 0;

		public void SetWindowSizeIncrement(int value)
		{
			this.windowSizeIncrement = value;
		}

		public int GetWindowSizeIncrement()
		{
			int result = this.windowSizeIncrement;
			return result;
		}

		public override byte[] Serialize()
		{
			PacketBuffer buffer = new PacketBuffer();
			buffer.WriteUInt32(this.windowSizeIncrement);
			this.SetFrameType(8);
			this.SetPayload(buffer.ToArray());
			byte[] result = base.Serialize();
			return result;
		}

		public override void Deserialize(byte[] frame)
		{
			base.Deserialize(frame);
			PacketBuffer buffer = new PacketBuffer(base.GetPayload());
			this.windowSizeIncrement = buffer.ReadUInt32();
		}
	}
}
