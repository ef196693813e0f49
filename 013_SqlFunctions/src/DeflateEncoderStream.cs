using System;

namespace SqlFunctions {
	/// <summary>
	/// Compression support for compressing data when saving ZIP files.
	/// </summary>
	internal sealed class DeflateEncoderStream : CodecStreamBase, IZipCryptoHost, IRawWriteSink {
		private int level = 16;
		private MatchFinder matchFinder = null;
		private IRawWriteSink listener = null;

		public DeflateEncoderStream(int level) {
			this.level = level;
			State = 0;
			Bits = new BitBuffer();
			Reset();
		}
		/// <summary>
		/// Deflates a chunk of data
		/// </summary>
		/// <param name="buffer">Buffer to deflate.</param>
		/// <param name="offset">Starting offset where to take data to deflate from.</param>
		/// <param name="count">Number of bytes to deflate from the buffer.</param>
		/// <returns></returns>
		public override int Process(byte[] buffer, int offset, int count) {
			try {
				// The first call in state 0 creates the match finder, using count as the block
				// size, or 4096 when count is 0, then switches to state 3.
				switch (State) {
					case 0:
					case 3: {
						if(State == 0) {
							State = 3;
							matchFinder = new MatchFinder(null, this.level, this, count > 0 ? count : 4096);
						}
						while(!IsInputExhausted()) {
							int value = ReadByte();
							if(value == -1) break;
							matchFinder.B(value);
						}
					}break;
					case 1: {
						// If finishing starts before any input, the encoder is created here so
						// that valid empty output is still written.
						if(matchFinder == null) {
							matchFinder = new MatchFinder(null, this.level, this, count);
						}
						matchFinder.Q();
						State = 2;
					}break;
				}
			} catch (Exception) {
				throw new ExceptionFormatter(104, "Error encoding data.");
			}
			// Output goes to the listener through ForwardWrite, so nothing is returned to the
			// caller's buffer.
			return 0;
		}
		/// <summary>
		/// Provides an internal sink where to compress data written to this stream.
		/// </summary>
		/// <param name="sink">Stream of compress to.</param>
		public void SetListener(IRawWriteSink sink) {
			listener = sink;
		}

        public void ForwardWrite(byte[] data, int offset, int count) {
            if(listener != null) {
				listener.ForwardWrite(data, offset, count);
			}
			this.Position += count;
		}
	}
}
