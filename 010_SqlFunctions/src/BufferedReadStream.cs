/*
 * Wraps a stream and, while a read-ahead buffer exists, serves reads and position changes from it
 * before falling back to the inner stream. Every other member forwards to the inner stream, and
 * once the buffer is dropped, reads and positions pass straight through.
 */
using System;
using System.IO;

namespace SqlFunctions {
	internal sealed class BufferedReadStream : Stream {
		private Stream inner;

		private byte[] buffer = null;

		/// <summary>
		/// Count of valid bytes in buffer; bufferPosition is the next of them to hand out.
		/// </summary>
		private int bufferLength = 0;

		private int bufferPosition = 0;

		public BufferedReadStream(Stream stream) {
			inner = stream;
		}


		public override bool CanRead {
			get {
				bool a=inner.CanRead;
return a;
			}
		}

		public override bool CanSeek {
			get {
				bool a=inner.CanSeek;
return a;
			}
		}

		public override bool CanWrite {
			get {
				bool a=inner.CanWrite;
return a;
			}
		}

		public override void Flush() {
			inner.Flush();
		}

		public override long Length {
			get {
				long a=inner.Length;
return a;
			}
		}

		public override long Position {
			get {
				if(buffer!=null) {
					// The inner position already counts every byte pulled into the buffer, so the
					// unread ones are subtracted back: inner 100, length 40, position 10 gives 70.
					return inner.Position-this.bufferLength+this.bufferPosition;
                    }
long           a=inner.Position;
return a;
			} set {
				if(buffer != null) {
					long start=inner.Position-this.bufferLength;
if(value>=start&&value< start+buffer.Length) {
						FillBuffer();
if(value< start+this.bufferLength) {
							bufferPosition= (int)(value-start);
							return;
                            }
// The target fits within the buffer's capacity but lies past the bytes the inner stream could
// supply.
throw new Exception("Cannot set position");
                    }
buffer=null;
                }
inner.Position=value;
			}
		}

		public override int Read(byte[] a, int b, int c) {
			if(buffer != null) {
				FillBuffer();
int            d=Math.Min(c, this.bufferLength-this.bufferPosition);
Array.Copy(buffer, this.bufferPosition, a, b, d);
this.bufferPosition+=d;
b+=d;
c-=d;
// If the buffer is still short after filling, or the request is fully met, the read ends here;
// otherwise the buffer is dropped and the rest comes from the inner stream.
if(this.bufferLength<buffer.Length||c==0) {
					return d;
                    }
buffer=null;
return inner.Read(a, b, c)+d;
                } else {
				return inner.Read(a, b, c);
            }
		}

		public override long Seek(long a, SeekOrigin b) {
			long           c=inner.Seek(a, b);
return c;
		}

		public override void SetLength(long a) {
			inner.SetLength(a);
		}

		public override void Write(byte[] a, int b, int c) {
			inner.Write(a, b, c);
		}

		private void FillBuffer() {
			if(buffer!=null&&bufferLength<buffer.Length) {
				int c=inner.Read(buffer, bufferLength, buffer.Length-bufferLength);
bufferLength+=c;
}
		}

		public override void Close() {
			base.Close();
			if(inner!=null) {
				inner.Close();
inner=null;
}
		}
	}
}
