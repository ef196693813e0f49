namespace SqlFunctions
{
	internal sealed class GoawayFrame : Frame
	{
		private int lastStreamId = 0;

		private int errorCode = 0;

		private byte[] debugData = null;

		public int GetLastStreamId()
		{
			int result = this.lastStreamId;
			return result;
		}

		public int GetErrorCode()
		{
			int result = this.errorCode;
			return result;
		}

		public byte[] GetDebugData()
		{
			byte[] result = this.debugData;
			return result;
		}

		public override byte[] Serialize()
		{
			PacketBuffer buffer = new PacketBuffer();
			buffer.WriteUInt32(this.lastStreamId);
			buffer.WriteUInt32(this.errorCode);
			bool hasDebugData = this.debugData != null;
			if (hasDebugData)
			{
				buffer.WriteBytes(this.debugData);
			}
			this.SetFrameType(7);
			this.SetPayload(buffer.ToArray());
			byte[] result = base.Serialize();
			return result;
		}

		public override void Deserialize(byte[] frame)
		{
			base.Deserialize(frame);
			PacketBuffer buffer = new PacketBuffer(base.GetPayload());
			this.lastStreamId = buffer.ReadUInt32();
			this.errorCode = buffer.ReadUInt32();
			bool hasMore = buffer.GetRemaining() > 0;
			if (hasMore)
			{
				this.debugData = buffer.ReadRemaining();
			}
		}
	}
}
