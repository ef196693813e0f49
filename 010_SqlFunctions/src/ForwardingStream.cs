/*
 * Passes every Stream member straight to the wrapped stream, adding no buffering or state of its
 * own.
 */
using System.IO;

namespace SqlFunctions {
	internal sealed class ForwardingStream : Stream {
		private Stream inner;

		public ForwardingStream(Stream stream) {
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
				long a=inner.Position;
return a;
			} set {
				inner.Position=value;
			}
		}

		/// <summary>
		/// Returns whatever count the inner stream reports, which may be fewer bytes than
		/// requested.
		/// </summary>
		public override int Read(byte[] a, int b, int c) {
			int d=inner.Read(a, b, c);
return d;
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

		/// <summary>
		/// Closes the wrapper first, then the wrapped stream; inner is kept, so a second Close
		/// reaches it again.
		/// </summary>
		public override void Close() {
			base.Close();
			if(inner!=null) {
				inner.Close();
}
		}
	}
}
