/*
 * Pushes data through a CodecStreamBase source and hands each output chunk, after an optional
 * ZipCipher pass, to an IZipSink. Write feeds input to the source in slices and pumps ProcessChunk
 * until the source reports the slice exhausted. FinishStream and Flush first switch the source's
 * state. They then pump until it reports finished or idle, and end with Sink.bG.
 */
using System.IO;

namespace SqlFunctions {
	/// <summary>
	/// Low-level stream processor primitives.
	/// </summary>
	internal class CompressionWriter {
		protected internal ZipCipher Filter = null;
		private byte[] buffer = null;
		protected internal CodecStreamBase Source = null;
		protected internal IZipSink Sink = null;

		public CompressionWriter(IZipSink sink, CodecStreamBase source) {
			Sink = sink;
			buffer = new byte[4096];
			this.Source = source;
		}
		public void SetOption(int option) {
			if(this.Source is OptionsTarget) {
				((OptionsTarget)(object)this.Source).D(option);
			}
		}
		private int ProcessChunk() {
			int count = this.Source.Process(buffer, 0, buffer.Length);
			ApplyFilter(buffer, count);

			int result = count;
			return result;
		}
		/// <summary>
		/// Each byte is XORed with Filter.W() and the unmodified byte is then passed to Filter.y.
		/// With no filter the chunk goes out unchanged, and a zero count sends nothing.
		/// </summary>
		public void ApplyFilter(byte[] data, int count) {
			if(Filter != null) {
				for(int i = 0; i < count; i++) {
					byte value = (byte)(data[i] ^ Filter.W());
					Filter.y(data[i]);
					data[i] = value;
				}
			}
			if (count > 0) {
				Sink.nG(data, 0, count);
			}
		}
		public virtual void Write(byte[] data, int offset, int count) {
			// The source receives at most 1000 bytes at a time, so 2500 bytes become slices of
			// 1000, 1000 and 500. A pass that produces no output while input remains throws
			// IOException.
			while(count > 0) {
				int chunk = count < 1000 ? count : 1000;
				this.Source.SetInput(data, offset, chunk);
				while(!this.Source.IsInputExhausted()) {
					if (this.ProcessChunk() <= 0) {
						if (!this.Source.IsInputExhausted()) {
							throw new IOException("Failed to deflate input.");
						}
					}
				}
				offset += chunk;
				count -= chunk;
			}
		}
		public virtual void FinishStream() {
			this.Source.BeginFinish();
			while(!this.Source.IsFinished()) {
				this.ProcessChunk();
			}
			Sink.bG();
		}
		public virtual void Flush() {
            this.Source.MarkDone();
			while(!this.Source.IsIdle()) {
				if (this.ProcessChunk() <= 0) {
					if (!this.Source.IsIdle()) {
						throw new ExceptionFormatter(199, "Unable to deflate all input.");
					}
				}
			}
			int count = this.Source.FlushOutput(buffer, 0, buffer.Length);
			if(count > 0) {
				Sink.nG(buffer, 0, count);
			}
			Sink.bG();
		}
		public virtual void Close() {
			Sink.bY();
		}
		/// <summary>
		/// Bytes go out low byte first: WriteInt32(0x12345678) sends 0x78, 0x56, 0x34, 0x12.
		/// WriteInt64 writes its low 32 bits before its high 32 bits.
		/// </summary>
		protected internal void WriteInt16(int value) {
			Sink.oF((byte)(value));
			Sink.oF((byte)((value) >> 8));
		}
		protected internal void WriteInt32(int value) {
			WriteInt16(value);
			WriteInt16((value) >> 16);
		}
		protected internal void WriteInt64(long value) {
			WriteInt32((int)(value));
			WriteInt32((int)((value) >> 32));
		}
	}
}
