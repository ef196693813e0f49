using System.IO;

namespace SqlFunctions
{
	/// <summary>
	/// Wraps a Stream with a byte-oriented read and write API. Subclasses override Write and Close
	/// to redirect data, and the implicit conversions let a wrapper be passed wherever a Stream is
	/// expected.
	/// </summary>
	internal class StreamWrapper
	{
		/// <summary>
		/// The underlying raw data stream.
		/// </summary>
		protected internal Stream BaseStream;
		internal StreamWrapper(Stream stream)
		{
			BaseStream = stream;
		}
		internal StreamWrapper() : this(new MemoryStream())
		{
		}
		internal StreamWrapper(byte[] data) : this(new MemoryStream())
		{
			this.Write(data);
		}
		public static implicit operator Stream(StreamWrapper wrapper)
		{
			// A null wrapper converts to a null Stream, so the conversion never throws.
			Stream stream = wrapper != null ? wrapper.BaseStream : null;
			return stream;
		}
		public static implicit operator StreamWrapper(Stream stream)
		{
			StreamWrapper wrapper = stream == null ? null : new StreamWrapper(stream);
			return wrapper;
		}
		/// <summary>
		/// Indicates if we can seek on the underlying stream.
		/// </summary>
		public virtual bool IsSeekable()
		{
			bool canSeek = BaseStream.CanSeek;
			return canSeek;
		}

		/// <summary>
		/// Gets the number of bytes remaining to be read.
		/// </summary>
		public virtual int RemainingLength()
		{
			// The mask keeps only the low 28 bits of the remaining count before narrowing to int.
			// For example, 0x10000005 bytes left reports 5.
			int remaining = (int)(BaseStream.Length - BaseStream.Position & 268435455L);
			return remaining;
		}
		/// <summary>
		/// Seek on the underlying stream.
		/// </summary>
		public virtual long Seek(long offset)
		{
			// The offset is relative to the current position, not the start of the stream.
			long position = BaseStream.Seek(offset, SeekOrigin.Current);
			return position;
		}
		/// <summary>
		/// Read one byte off the underlying stream.
		/// </summary>
		public virtual int ReadByte()
		{
			int value = BaseStream.ReadByte();
			return value;
		}
		
		/// <summary>
		/// Read bytes from the underlying stream.
		/// </summary>
		public virtual int Read(byte[] buffer)
		{
			int count = ReadBlock(buffer, 0, buffer.Length);
			return count;
		}
		
		/// <summary>
		/// Read bytes from the underlying stream.
		/// </summary>
		public virtual int ReadBlock(byte[] buffer, int offset, int length)
		{
			int read = BaseStream.Read(buffer, offset, length);
			// A zero-byte read is reported as -1, so callers loop until -1. A zero-length buffer
			// therefore also reads as end of stream.
			int count = read == 0 ? -1 : read;
			return count;
		}
		
		/// <summary>
		/// Write a string to the underlying stream.
		/// </summary>
		public virtual void Write(string text)
		{
			this.Write(StringSlicer.N(text));
		}
		
		/// <summary>
		/// Write a byte to the underlying stream.
		/// </summary>
		public virtual void Write(int value)
		{
			// Only the low 8 bits are written. For example, 0x141 writes 0x41.
			BaseStream.WriteByte((byte)value);
		}
		
		/// <summary>
		/// Write a byte to the underlying stream.
		/// </summary>
		public virtual void Write(long value)
		{
			BaseStream.WriteByte((byte)value);
		}

		/// <summary>
		/// Write a byte to the underlying stream.
		/// </summary>
		public virtual void Write(char value)
		{
			// Characters above 0xFF lose their high byte, so this is only exact for Latin-1 text.
			BaseStream.WriteByte((byte)value);
		}
	
		/// <summary>
		/// Write bytes to the underlying stream.
		/// </summary>
		public virtual void WriteBlock(byte[] buffer, int offset, int length)
		{
			BaseStream.Write(buffer, offset, length);
		}
	
		/// <summary>
		/// Write bytes to the underlying stream.
		/// </summary>
		public virtual void Write(byte[] buffer)
		{
			this.WriteBlock(buffer, 0, buffer.Length);
		}
	
		/// <summary>
		/// Returns the underlying stream as a byte array.  Should not be used for large streams.
		/// </summary>
		public virtual byte[] ToArray2()
		{
			// This returns null for any stream that is not a MemoryStream.
			byte[] data = BaseStream is MemoryStream ? ((MemoryStream) BaseStream).ToArray() : null;
			return data;
		}
		/// <summary>
		/// Close the underlying stream.
		/// </summary>
		public virtual void Close()
		{
			bool isClosed = BaseStream == null;
			if (!isClosed)
			{
				BaseStream.Close();
			}
		}
		/// <summary>
		/// Flush the underlying stream.
		/// </summary>
		public virtual void Flush()
		{
			BaseStream.Flush();
		}
	}
}
