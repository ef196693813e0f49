namespace SqlFunctions
{
	internal sealed class SettingsFrame : Frame
	{
		private int headerTableSize = -1;

		private int enablePush = -1;

		private int maxConcurrentStreams = -1;

		private int initialWindowSize = -1;

		private int maxFrameSize = -1;

		private int maxHeaderListSize = -1;

		public int GetHeaderTableSize()
		{
			int result = this.headerTableSize;
			return result;
		}

		public int GetEnablePush()
		{
			int result = this.enablePush;
			return result;
		}

		public int GetFlags()
		{
			int result = base.GetFlags();
			return result;
		}

		public int GetInitialWindowSize()
		{
			int result = this.initialWindowSize;
			return result;
		}

		public int GetMaxFrameSize()
		{
			int result = this.maxFrameSize;
			return result;
		}

		public int GetMaxHeaderListSize()
		{
			int result = this.maxHeaderListSize;
			return result;
		}

		public void SetMaxConcurrentStreams(int value)
		{
			this.maxConcurrentStreams = value;
		}

		public void SetFlags(int value)
		{
			this.initialWindowSize = value;
		}

		public bool IsAck()
		{
			bool result = (base.GetFlags() & 1) == 1;
			return result;
		}

		public void MarkAck()
		{
			base.SetFlags(base.GetFlags() | 1);
		}

		public override byte[] Serialize()
		{
			PacketBuffer buffer = new PacketBuffer();
			bool hasHeaderTableSize = this.headerTableSize != -1;
			if (hasHeaderTableSize)
			{
				buffer.WriteUInt16(1);
				buffer.WriteUInt32(this.headerTableSize);
			}
			bool hasEnablePush = this.enablePush != -1;
			if (hasEnablePush)
			{
				buffer.WriteUInt16(2);
				buffer.WriteUInt32(this.enablePush);
			}
			bool hasMaxConcurrentStreams = this.maxConcurrentStreams != -1;
			if (hasMaxConcurrentStreams)
			{
				buffer.WriteUInt16(3);
				buffer.WriteUInt32(this.maxConcurrentStreams);
			}
			bool hasInitialWindowSize = this.initialWindowSize != -1;
			if (hasInitialWindowSize)
			{
				buffer.WriteUInt16(4);
				buffer.WriteUInt32(this.initialWindowSize);
			}
			bool hasMaxFrameSize = this.maxFrameSize != -1;
			if (hasMaxFrameSize)
			{
				buffer.WriteUInt16(5);
				buffer.WriteUInt32(this.maxFrameSize);
			}
			bool hasMaxHeaderListSize = this.maxHeaderListSize != -1;
			if (hasMaxHeaderListSize)
			{
				buffer.WriteUInt16(6);
				buffer.WriteUInt32(this.maxHeaderListSize);
			}
			this.SetFrameType(4);
			this.SetPayload(buffer.ToArray());
			byte[] result = base.Serialize();
			return result;
		}

		public override void Deserialize(byte[] frame)
		{
			base.Deserialize(frame);
			PacketBuffer buffer = new PacketBuffer(base.GetPayload());
			while (buffer.GetRemaining() > 0)
			{
				int settingIndex = buffer.ReadInt16() - 1;
				switch (settingIndex)
				{
				case 0:
					this.headerTableSize = buffer.ReadUInt32();
					break;
				case 1:
					this.enablePush = buffer.ReadUInt32();
					break;
				case 2:
					this.maxConcurrentStreams = buffer.ReadUInt32();
					break;
				case 3:
					this.initialWindowSize = buffer.ReadUInt32();
					break;
				case 4:
					this.maxFrameSize = buffer.ReadUInt32();
					break;
				case 5:
					this.maxHeaderListSize = buffer.ReadUInt32();
					break;
				default:
					buffer.ReadUInt32();
					break;
				}
			}
		}
	}
}
