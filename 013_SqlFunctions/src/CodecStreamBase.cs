using System;

namespace SqlFunctions {
	/// <summary>
	/// Base class for modification and compression streams used when modifying ZIP files.
	/// </summary>
	internal abstract class CodecStreamBase {
		/// <summary>
		/// State is 0 idle, 3 processing, 1 finishing requested and 2 finished.
		/// </summary>
		internal byte[] Buffer;
		internal int FirstBlock;
		internal int ReadyFlag;
		internal byte[] InputBuffer;
		internal int InputPosition;
		internal int InputEnd;
		internal long Position;
		internal BitBuffer Bits;
		internal int State;

		/// <summary>
		/// Processes a chunk of data in this stream.
		/// </summary>
		public abstract int Process(byte[] buffer, int offset, int count);
		/// <summary>
		/// Reinitialies the state of the stream.
		/// </summary>
		public virtual void Reset() {
			State = 0;
			this.Position = 0L;
			Bits.Reset();
			FirstBlock = 1;
			ReadyFlag = 1;
		}
		/// <summary>
		/// Returns the number of bytes processed so far.
		/// </summary>
		public long GetPosition() {
			long position = this.Position;
			return position;
		}
		/// <summary>
		/// Checks if all input was consumed.
		/// </summary>
		/// <returns>True if no input and no buffered output is left.</returns>
		public bool IsInputExhausted() {
			// Input counts as exhausted only when the input range is used up and no output is
			// waiting in Bits.
			bool exhausted = this.InputPosition == InputEnd && Bits.IsEmpty();
			return exhausted;
		}
		/// <summary>
		/// Checks if all data was processed.
		/// </summary>
		/// <returns>True if all data was processed.</returns>
		public bool IsFinished() {
			bool finished = State == 2 && Bits.IsEmpty();
			return finished;
		}
		/// <summary>
		/// Checks if the stream is idle and has no buffered output.
		/// </summary>
		/// <returns>True if the stream is idle.</returns>
		public bool IsIdle() {
			bool idle = State == 0 && Bits.IsEmpty();
			return idle;
		}
		/// <summary>
		/// Reads a chunk of processed data into the provided buffer.
		/// </summary>
		/// <param name="buffer">Destination buffer.</param>
		/// <param name="offset">Offset where to start appending new data in the buffer.</param>
		/// <param name="count">Maximum number of bytes to read.</param>
		/// <returns>Number of bytes read.</returns>
		public int Read(byte[] buffer, int offset, int count) {
			int read = Bits.ReadBytes(buffer, offset, count);
			this.Position += read;
			int result = read;
			return result;
		}

		/// <summary>
		/// Ends partial output with an empty stored deflate block: 3 header bits of 0, byte
		/// alignment, then LEN 0 and NLEN 0xFFFF. This makes the stream so far decodable.
		/// </summary>
		public int FlushOutput(byte[] buffer, int offset, int count) {
			int read;
			if(Bits.bitCount > 0) {
				Bits.WriteBits(0, 3);
				Bits.FlushBitBuffer();
				Bits.WriteBits(0, 16);
				Bits.WriteBits(65535, 16);
			}
			read = Bits.ReadBytes(buffer, offset, count);
			return read;
		}
		/// <summary>
		/// Prepares the stream to accept a chunk of data to be processed.
		/// </summary>
		/// <param name="buffer">Source buffer.</param>
		/// <param name="offset">First byte from the buffer to be processed.</param>
		/// <param name="count">Number of bytes to process.</param>
		public void SetInput(byte[] buffer, int offset, int count) {
			InputBuffer = buffer;
			this.InputPosition = offset;
			InputEnd = offset + count;
		}
		/// <summary>
		/// Signals the stream no more data is coming in, so that it can process everything provided so far and exit cleanly.
		/// </summary>
		public void BeginFinish() {
			// Process moves the stream from state 1 to state 2 once everything is written.
			State = 1;
		}
		/// <summary>
		/// Switches the stream into the processing state.
		/// </summary>
		public void MarkDone() {
			State = 3;
		}
		/// <summary>
		/// Next byte to read from the input buffer.
		/// </summary>
		/// <returns>Input value to process or -1 if no input is left.</returns>
		internal int ReadByte() {
			int value;
			if (this.InputPosition == InputEnd) {
				value = -1;
			} else {
				// Masking with 0xFF keeps the value from 0 to 255, so -1 can only mean no input.
				value = InputBuffer[this.InputPosition++] & 0xFF;
			}
			return value;
		}
	}
}
