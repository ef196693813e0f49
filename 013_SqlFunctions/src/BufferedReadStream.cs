/*
 * Wraps another Stream and forwards all members to it, except that Read and Position use a
 * read-ahead array whenever readAhead is not null. filled counts the bytes loaded into that array
 * from the inner stream, and readPosition is the next one to hand out. So the logical position is
 * the inner position minus filled plus readPosition.
 */
using System;
using System.IO;
namespace SqlFunctions 
{
	internal sealed  class BufferedReadStream:System.IO.Stream
	{
		private System.IO.Stream inner;
		private byte[] readAhead = null;
		private int filled = 0;
		private int readPosition = 0;
		public BufferedReadStream(System.IO.Stream stream)
		{
			this.inner = stream;
			return ;
		}
		public override bool CanRead
		{
			get
			{
				bool result = default(bool);
				result = this.inner.CanRead;
				return result;
			}
		}
		public override bool CanSeek
		{
			get
			{
				bool result = default(bool);
				result = this.inner.CanSeek;
				return result;
			}
		}
		public override bool CanWrite
		{
			get
			{
				bool result = default(bool);
				result = this.inner.CanWrite;
				return result;
			}
		}
		public override void  Flush()
		{
			this.inner.Flush();
			return ;
		}
		public override long Length
		{
			get
			{
				long result = default(long);
				result = this.inner.Length;
				return result;
			}
		}
		public override long Position
		{
			get
			{
				long result = default(long);
				if (this.readAhead != null)
				{
					// Example: inner at 1000 after loading 512 bytes, with readPosition 100, gives
					// 1000 - 512 + 100 = 588.
					result = this.inner.Position - this.filled + this.readPosition;
				}
				else
				{
					result = this.inner.Position;
				}
				return result;
			}
			set
			{
				if (this.readAhead != null)
				{
					long start = this.inner.Position - this.filled;
					// start is the position of readAhead[0]. A target within the array's capacity
					// is reached by loading more bytes and moving readPosition, with no seek on
					// the inner stream.
					if (value >= start && (value < start + this.readAhead.Length))
					{
						this.FillBuffer();
						if (value < start + this.filled)
						{
							this.readPosition = (int)(value - start);
							return ;
						}
						throw new System.Exception("Can not set position");
					}
					// A target outside the array drops the buffer and seeks the inner stream.
					this.readAhead = null;
				}
				this.inner.Position = value;
				return ;
			}
		}
		public override int Read(byte[] buffer, int offset, int count)
		{
			int copied = default(int);
			int total = default(int);
			if (this.readAhead != null)
			{
				this.FillBuffer();
				copied = System.Math.Min(count, this.filled - this.readPosition);
				System.Array.Copy((System.Array)this.readAhead, this.readPosition, (System.Array)buffer, offset, copied);
				this.readPosition += copied;
				offset += copied;
				count -= copied;
				// When the array is full and bytes are still wanted, the buffer is dropped and the
				// rest is read straight from the inner stream, added to what was already copied.
				if (this.filled >= this.readAhead.Length && count != 0)
				{
					this.readAhead = null;
					total = (this.inner.Read(buffer, offset, count) + copied);
				}
				else
				{
					total = copied;
				}
			}
			else
			{
				total = this.inner.Read(buffer, offset, count);
			}
			return total;
		}
		public override long Seek(long offset, System.IO.SeekOrigin origin)
		{
			long result = default(long);
			result = this.inner.Seek(offset, origin);
			return result;
		}
		public override void  SetLength(long value)
		{
			this.inner.SetLength(value);
			return ;
		}
		public override void  Write(byte[] buffer, int offset, int count)
		{
			this.inner.Write(buffer, offset, count);
			return ;
		}
		private void  FillBuffer()
		{
			// One inner Read tops up the free space; it may return fewer bytes, and filled grows
			// by whatever arrived.
			if (this.readAhead != null && this.filled < this.readAhead.Length)
			{
				int read;
				read = this.inner.Read(this.readAhead, this.filled, this.readAhead.Length - this.filled);
				this.filled += read;
			}
			return ;
		}
		/// <summary> 
		/// Close underlying stream and release resources 
		/// </summary>
		public override void  Close()
		{
			base.Close();
			if (this.inner != null)
			{
				this.inner.Close();
				this.inner = null;
			}
			return ;
		}
	}
}
