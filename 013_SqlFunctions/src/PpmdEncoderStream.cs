using System;

namespace SqlFunctions {
	/// <summary>
	/// PPMd compression support for compressing data when saving ZIP files.
	/// </summary>
	internal sealed class PpmdEncoderStream : CodecStreamBase {
		private PpmdModel model;
		private bool started = false;
		private int order = 16;
		private int memorySize = 64;

		public PpmdEncoderStream(int order, int memorySize) {
			this.order = order;
			this.memorySize = memorySize;
			Bits = new BitBuffer();
			State = 0;
			this.Position = 0L;
			Buffer = new byte[65535];
			FirstBlock = 0;
			ReadyFlag = 0;
			Reset();
		}
		/// <summary>
		/// Compresses a chunk of the input and returns the compressed data in the provided buffer.
		/// </summary>
		/// <param name="buffer">Destination buffer.</param>
		/// <param name="offset">Offset where to start appending new data in the buffer.</param>
		/// <param name="count">Maximum number of bytes to return.</param>
		/// <returns>Number of bytes returned.</returns>
		public override int Process(byte[] buffer, int offset, int count) {
			int header;
			try {
				switch (State) {
					case 0:
					case 3: {
						if(State == 0) {
							// Two-byte header: the low 4 bits hold order-1 and the higher bits
							// memorySize-1. For example, order 6 and 16 MB give 5 | 15<<4 = 0xF5.
							header = 0xFFFF & ((order - 1) | (memorySize - 1) << 4);
							Bits.WriteBits((header & 0xFF), 8);
							Bits.WriteBits((header >> 8) & 0xFF, 8);
							model = new PpmdModel(order, memorySize);
							// Allocates the model memory; if this fails it is an error, not a
							// silent fallback.
							if(!model.W(0L)) {
								throw new ExceptionFormatter(153, "Memory allocation for PPMd failed!");
							}
							State = 3;
						}
						// Prepare for reading.
						this.started = true;
						PpmdModel.PpmdEncoderState encoderState = new PpmdModel.PpmdEncoderState(this);
						int result = model.W(encoderState, Bits);
						int read = Read(buffer, offset, count);
						if (result == 1) {
							State = 2;
						}
						return read;
					}
					case 1: {
						// If finishing without any earlier processing, the header is still written
						// so the output stays valid.
						if(!this.started) {
							header = 0xFFFF & ((order - 1) | (memorySize - 1) << 4);
							Bits.WriteBits((header & 0xFF), 8);
							Bits.WriteBits((header >> 8) & 0xFF, 8);
						}
						if(model == null) {
							model = new PpmdModel(order, memorySize);
							if(!model.W(0L)) {
								throw new ExceptionFormatter(153, "Memory allocation for PPMd failed!");
							}
						}
						// An encoder state with no source ends the stream.
						PpmdModel.PpmdEncoderState encoderState = new PpmdModel.PpmdEncoderState();
						model.W(encoderState, Bits);
						int read = Read(buffer, offset, count);
						State = 2;
						this.started = false;
						return read;
					}
				}
			} catch (Exception) {
				throw new ExceptionFormatter(101, "Error encoding data.");
			}
			return 0;
		}
	}
}
