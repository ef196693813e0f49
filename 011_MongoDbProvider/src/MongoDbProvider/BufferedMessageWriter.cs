/*
 * Backs the MessageWriter encoders with a ByteBuffer2 kept for the writer's lifetime: every
 * encoder ends in WriteRaw, which passes the bytes to that buffer, and GetLength, ToArray and
 * Reset forward to it.
 */
using System;
using EvdeFen;
using MongoDbProvider;

namespace MongoDbProvider {
internal class BufferedMessageWriter : MessageWriter {
		private ByteBuffer2 buffer;

		public BufferedMessageWriter() : base() {
			this.buffer = new ByteBuffer2();
		}

		public BufferedMessageWriter(int b) : base() {
			this.buffer = new ByteBuffer2(b);
		}

		public override void WriteRaw(byte[] b, int c, int d) {
			// Any failure in the buffer is rethrown by ThrowWriteFailure as an IOException.
			try {
				this.buffer.Wy(b, c, d);
			} catch (Exception e) {
				this.ThrowWriteFailure(e);
			}
		}

		public override int GetLength() {
			int result = (int)this.buffer.O();
			return result;
		}

		public override byte[] ToArray() {
			byte[] result = this.buffer.g();
			return result;
		}

		public override void Reset() {
			this.buffer.w();
		}
	}
}
