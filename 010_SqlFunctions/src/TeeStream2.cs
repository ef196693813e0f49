namespace SqlFunctions
{
	/// <summary>
	/// This class provides an output stream that accepts incoming pass-through
	/// data and hands it to every registered sink.
	/// </summary>
	internal sealed class TeeStream2 : IStreamSource
	{
		/// <summary>
		/// Writer that receives the pass-through data.
		/// </summary>
		private IChunkWriter writer = null;

		/// <summary>
		/// Pass-through channel ID under which data is handed to the writer.
		/// </summary>
		private string channelId = null;

		/// <summary>
		/// Single-byte buffer used to hand single bytes to the writer.
		/// </summary>
		private byte[] singleByte = new byte[1];

		/// <summary>
		/// Stream object that should also receive data, potentially
		/// redundantly.
		/// </summary>
		private IStreamSource inner = null;

		/// <summary>
		/// Basic constructor to create a new object based on given criteria.
		/// </summary>
		/// <param name="inner">
		/// Another stream object that should also receive data, if
		/// applicable.
		/// </param>
		/// <param name="writer">
		/// Writer to receive pass-through data.
		/// </param>
		/// <param name="channelId">
		/// Pass-through channel ID under which data is handed to the writer.
		/// </param>
		public TeeStream2(IStreamSource inner, IChunkWriter writer, string channelId)
		{
			this.writer = writer;
			this.channelId = channelId;
			this.inner = inner;
		}

		/// <summary>
		/// Basic method that writes a single byte to any and all registered
		/// sinks.
		/// </summary>
		/// <param name="value">
		/// Byte value to write to all registered sinks.
		/// </param>
		public override void WriteByte(int value)
		{
			if (inner != null)
			{
				inner.WriteByte(value);
			}

			if (writer != null)
			{
				// Only the low 8 bits are written, matching what a byte-oriented sink receives.
				singleByte[0] = (byte)(value & 0xff);
				// The one-byte array is reused for every call on this instance, so the writer sees
				// the same array each time.
				writer.x(channelId, singleByte, 0, 1);
			}
		}

		/// <summary>
		/// Basic method that writes a sequence of bytes to any and all registered
		/// sinks.
		/// </summary>
		/// <param name="buffer">
		/// Array of byte values to write to all registered sinks.
		/// </param>
		public override void WriteBytes(byte[] buffer)
		{
			// A null buffer fails here on Length before any sink is written.
			Write(buffer, 0, buffer.Length);
		}

		/// <summary>
		/// Basic method that writes a sequence of bytes to any and all registered
		/// sinks.
		/// </summary>
		/// <param name="buffer">
		/// Array of byte values to write to all registered sinks.
		/// </param>
		/// <param name="offset">
		/// Offset at which to start writing the data.
		/// </param>
		/// <param name="count">
		/// How many bytes to write to all registered sinks.
		/// </param>
		public override void Write(byte[] buffer, int offset, int count)
		{
			// The inner stream is written before the writer. If the inner write throws, the writer
			// never receives these bytes.
			if (inner != null)
			{
				inner.Write(buffer, offset, count);
			}

			if (writer != null)
			{
				writer.x(channelId, buffer, offset, count);
			}
		}

		/// <summary>
		/// This method is used to flush any underlying buffered data of the
		/// other stream.
		/// </summary>
		public override void Flush()
		{
			// Flush reaches only the inner stream, and the writer is left untouched.
			if (inner != null)
			{
				inner.Flush();
			}
		}

		/// <summary>
		/// This method closes the underlying stream for the purposes of
		/// dissociating from the current stream.
		/// </summary>
		public override void Close()
		{
			// Close also affects only the inner stream. The writer and channel are not closed
			// here.
			if (inner != null)
			{
				inner.Close();
			}
		}
	}
}
