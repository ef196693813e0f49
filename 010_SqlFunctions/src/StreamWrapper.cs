/*
 * Wraps a System.IO.Stream behind virtual methods that subclasses such as TeeStream and
 * FileCacheStream override. Reads return -1 at end of stream instead of 0, which read loops use as
 * their stop condition. Implicit conversions let a Stream and a StreamWrapper stand in for each
 * other, mapping null to null. The parameterless constructor backs the wrapper with a
 * MemoryStream, whose contents ToArray2 can return.
 */
using System.IO;

namespace SqlFunctions
{
    public class StreamWrapper
    {
        protected internal Stream InnerStream;

        internal StreamWrapper(Stream stream)
        {
            InnerStream = stream;
        }

        internal StreamWrapper() : this(new MemoryStream())
        {
        }
        public static implicit operator Stream(StreamWrapper wrapper)
        {
            Stream stream = wrapper != null ? wrapper.InnerStream : null;
            return stream;
        }

        public static implicit operator StreamWrapper(Stream stream)
        {
            StreamWrapper wrapper = stream == null ? null : new StreamWrapper(stream);
            return wrapper;
        }

        public virtual bool IsSeekable()
        {
            bool seekable = InnerStream.CanSeek;
            return seekable;
        }

        public virtual int RemainingLength()
        {
            // The remaining byte count is masked with 268435455, keeping only the low 28 bits so
            // the cast to int cannot overflow; a remainder of 300 stays 300.
            int remaining = (int)(InnerStream.Length - InnerStream.Position & 268435455L);
            return remaining;
        }

        public virtual long SeekRelative(long offset)
        {
            long position = InnerStream.Seek(offset, SeekOrigin.Current);
            return position;
        }

        public virtual int ReadByte()
        {
            int value = InnerStream.ReadByte();
            return value;
        }

        public virtual int ReadBuffer(byte[] buffer)
        {
            int read = ReadRange(buffer, 0, buffer.Length);
            return read;
        }

        public virtual int ReadRange(byte[] buffer, int offset, int count)
        {
            int read = InnerStream.Read(buffer, offset, count);
            // A zero-byte read becomes -1; a loop like `while (ReadBuffer(b) != -1)` depends on
            // this to end.
            int result = read == 0 ? -1 : read;
            return result;
        }

        public virtual void Write(string text)
        {
            Write(StringUtil2.I(text));
        }

        public virtual void Write(int value)
        {
            // Only the low byte is written; for example, 321 writes 65. The long and char
            // overloads below truncate the same way.
            InnerStream.WriteByte((byte)value);
        }

        public virtual void Write(long value)
        {
            InnerStream.WriteByte((byte)value);
        }

        public virtual void Write(char value)
        {
            InnerStream.WriteByte((byte)value);
        }

        public virtual void WriteRange(byte[] buffer, int offset, int count)
        {
            InnerStream.Write(buffer, offset, count);
        }

        public virtual void Write(byte[] buffer)
        {
            WriteRange(buffer, 0, buffer.Length);
        }

        public virtual byte[] ToArray2()
        {
            // Returns null when the inner stream is not a MemoryStream.
            byte[] bytes = InnerStream is MemoryStream ? ((MemoryStream)InnerStream).ToArray() : null;
            return bytes;
        }

        public virtual void Close()
        {
            // A null inner stream is tolerated, so Close never throws for that reason.
            bool isNull = InnerStream == null;
            if (!isNull)
            {
                InnerStream.Close();
            }
        }

        public virtual void Flush()
        {
            InnerStream.Flush();
        }
    }
}
