namespace SqlFunctions
{
	internal sealed class ContinuationFrame : Frame
	{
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

		public ContinuationFrame(Http2Stream stream)
		{
			this.stream = stream;
		}

		public override byte[] Serialize()
		{
			PacketBuffer buffer = new PacketBuffer();
			buffer.WriteBytes(this.headerBlock);
			this.SetFrameType(9);
			this.SetPayload(buffer.ToArray());
			byte[] result = base.Serialize();
			return result;
		}

		public override void Deserialize(byte[] frame)
		{
			base.Deserialize(frame);
			PacketBuffer buffer = new PacketBuffer(base.GetPayload());
			this.headerBlock = buffer.ReadRemaining();
			this.headers = HeadersFrame.DecodeHeaders(this.headerBlock, 0, base.GetPayloadLength(), this.stream);
		}
	}
}
