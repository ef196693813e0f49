/*
 * Builds and parses binary records in a growable byte array, and computes HMAC digests.
 * ByteBuffer4 keeps a backing array, a cursor (Position) and a count of valid bytes (DataLength).
 * Writes grow the array as needed and advance both counters. Reads advance only the cursor and
 * throw TlsException when too few bytes remain. Multi-byte integers go through an IntegerCodec,
 * which the virtual CreateCodec chooses once in the constructor, so ByteBuffer4 and
 * AlternateBuffer share every read and write method but differ in byte order. HmacHelper stands
 * apart: PrepareKey turns a key into the 64-byte block that ComputeHmac reads.
 */
using System;
using System.Collections.Concurrent;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Microsoft.VisualBasic;

namespace SqlFunctions
{
    /// <summary>
    /// Implements the HMAC construction with a fixed 64-byte block, so the hash passed in is
    /// expected to use that block size.
    /// </summary>
    internal sealed class HmacHelper
    {
        /// <summary>
        /// b must hold at least 64 bytes, as PrepareKey produces, and only its first 64 are read.
        /// The result is H((key XOR outer pad) || H((key XOR inner pad) || c)), with 54 (0x36) as
        /// the inner pad byte and 92 (0x5C) as the outer one. Both hashes use the same
        /// HashAlgorithm instance.
        /// </summary>
        internal static byte[] ComputeHmac(HashAlgorithm a, byte[] b, byte[] c)
        {
            byte[] array = new byte[64];

            for (int i = 0; i < 64; i++)
            {
                array[i] = (byte)(b[i] ^ 54);
            }

            byte[] array2 = new byte[64];

            for (int j = 0; j < 64; j++)
            {
                array2[j] = (byte)(b[j] ^ 92);
            }

            // The inner message is the 64 inner-padded key bytes followed by the data.
            byte[] array3 = new byte[64 + c.Length];
            ArrayHelper.Copy(array, 0, array3, 0, 64);
            ArrayHelper.Copy(c, 0, array3, 64, c.Length);

            byte[] array4 = a.ComputeHash(array3);
            // The outer message is the outer-padded key followed by the inner digest, whose length
            // depends on the hash used.
            byte[] array5 = new byte[64 + array4.Length];
            ArrayHelper.Copy(array2, 0, array5, 0, 64);
            ArrayHelper.Copy(array4, 0, array5, 64, array4.Length);

            return a.ComputeHash(array5);
        }

        /// <summary>
        /// A key longer than 64 bytes is hashed first. The result, or a shorter key, is zero-padded
        /// to exactly 64 bytes, so a 20-byte key becomes those 20 bytes plus 44 zeros.
        /// </summary>
        internal static byte[] PrepareKey(HashAlgorithm a, byte[] b)
        {
            if (b.Length > 64)
            {
                b = a.ComputeHash(b);
            }

            byte[] array = new byte[64];
            ArrayHelper.Copy(b, 0, array, 0, Math.Min(64, b.Length));

            return array;
        }
    }

    /// <summary>
    /// Capacity is Buffer.Length and the valid content is the first DataLength bytes. Position can
    /// differ from DataLength after Rewind or SetPosition.
    /// </summary>
    internal class ByteBuffer4
    {
        internal ByteBuffer4()
        {
            // CreateCodec is virtual and runs here, so a subclass override chooses the codec
            // before any derived constructor body runs.
            Codec = CreateCodec();
        }

        internal ByteBuffer4(byte[] buffer, int index, int length) : this()
        {
            AssignSegment(buffer, index, length);
        }

        internal ByteBuffer4(byte[] buffer) : this(buffer, 0, buffer.Length)
        {
        }

        /// <summary>
        /// Preallocates size bytes but marks none of them as data. A buffer made with 16 reports
        /// GetDataLength() 0 and takes 16 bytes of writes before EnsureCapacity reallocates.
        /// </summary>
        internal ByteBuffer4(int size) : this(new byte[size])
        {
            DataLength = 0;
        }

        protected internal virtual IntegerCodec CreateCodec()
        {
            IntegerCodec result = new StandardCodec();

            return result;
        }

        /// <summary>
        /// Adopts the array without copying and counts all of it as data. Position is left
        /// unchanged.
        /// </summary>
        public void SetBuffer(byte[] buffer)
        {
            Buffer = buffer;
            DataLength = buffer.Length;
        }

        public void AssignSegment(byte[] buffer, int index, int length)
        {
            // When the range covers the whole array, the caller's array is shared as is. Any other
            // range goes through StringUtil.Slice.
            if (index == 0 && length == buffer.Length)
            {
                SetBuffer(buffer);
            }
            else
            {
                SetBuffer(StringUtil.Slice(buffer, index, length));
            }
        }

        /// <summary>
        /// The At methods use absolute indexes and change neither Position nor DataLength.
        /// </summary>
        public byte PeekByte(int index)
        {
            return Buffer[index];
        }

        public void SetInt16At(int index, long value)
        {
            Codec.WriteValue(value, Buffer, index, 2);
        }

        /// <summary>
        /// The cast to short keeps the low 16 bits and sign-extends them, so if those bits are all
        /// ones the result is -1.
        /// </summary>
        public int GetInt16At(int index)
        {
            int result = (short)Codec.ReadValue(Buffer, index, 2);

            return result;
        }

        public void SetInt32At(int index, long value)
        {
            Codec.WriteValue(value, Buffer, index, 4);
        }

        public void SetInt24At(int index, int value)
        {
            Codec.WriteValue(value, Buffer, index, 3);
        }

        public int GetInt24At(int index)
        {
            int result = (int)Codec.ReadValue(Buffer, index, 3);

            return result;
        }

        public byte[] CopyBytesAt(int index, int count)
        {
            byte[] result = StringUtil.Slice(Buffer, index, count);

            return result;
        }

        public virtual int GetDataLength()
        {
            int result = DataLength;

            return result;
        }

        /// <summary>
        /// Copies from offset p0 of Buffer into p2 at p3. The count p1 is clamped to the data left
        /// after p0 and to the room left in p2. With DataLength 10, p0 8, p1 5 and a large
        /// destination, only 2 bytes are copied.
        /// </summary>
        public virtual void CopyTo(int p0, int p1, byte[] p2, int p3)
        {
            p1 = Math.Min(DataLength - p0, p1);
            p1 = Math.Min(p2.Length - p3, p1);
            ArrayHelper.Copy(Buffer, p0, p2, p3, p1);
        }

        public int GetPosition()
        {
            int result = Position;

            return result;
        }

        public void SetPosition(int index)
        {
            Position = index;
        }

        /// <summary>
        /// Replaces the backing array and resets both counters, so the next write allocates a new
        /// array.
        /// </summary>
        public void Clear()
        {
            Buffer = SynchronizedComponent.EmptyBytes;
            Position = (DataLength = 0);
        }

        public void Rewind()
        {
            Position = 0;
        }

        public int GetRemaining()
        {
            int result = GetDataLength() - GetPosition();

            return result;
        }

        /// <summary>
        /// If the data fills the array, the backing array itself is returned, and later writes into
        /// it show through. Otherwise the first DataLength bytes are sliced out.
        /// </summary>
        public virtual byte[] ToArray()
        {
            byte[] result;

            if (DataLength == Buffer.Length)
            {
                result = Buffer;
            }
            else
            {
                result = StringUtil.Slice(Buffer, 0, DataLength);
            }

            return result;
        }

        public byte[] GetBuffer()
        {
            byte[] result = Buffer;

            return result;
        }

        public byte[] GetBytesFrom(int index)
        {
            byte[] result = StringUtil.Slice(Buffer, index, DataLength - index);

            return result;
        }

        /// <summary>
        /// Grows the array to exactly Position + increase bytes, with no extra headroom. With
        /// length 10, Position 8 and increase 4, the new array has 12 bytes. Only the bytes before
        /// Position are carried over.
        /// </summary>
        protected internal void EnsureCapacity(int increase)
        {
            int end = Position + increase - Buffer.Length;

            if (end > 0)
            {
                byte[] array = new byte[Buffer.Length + end];

                ArrayHelper.Copy(Buffer, 0, array, 0, Position);

                Buffer = array;
            }
        }

        public void WriteBytes(byte[] value)
        {
            AppendBytes(value, 0, value.Length);
        }

        /// <summary>
        /// Appends at the cursor, and every write adds its size to both Position and DataLength.
        /// </summary>
        public void AppendBytes(byte[] value, int index, int count)
        {
            EnsureCapacity(count);
            ArrayHelper.Copy(value, index, Buffer, Position, count);
            
            Position += count;
            DataLength += count;
        }

        /// <summary>
        /// The encoded string is cut at its first zero byte, if it has one, and then ends with a
        /// single zero so that ReadString can find the end.
        /// </summary>
        public void WriteCString(string value)
        {
            byte[] array = StringUtil.GetBytes(value);

            int length = 0;

            for (; length < array.Length && array[length] != 0; length++)
            {
            }

            AppendBytes(array, 0, length);

            WriteByteValue(0);
        }

        public void WriteByteValue(int value)
        {
            WriteByte((byte)value);
        }

        public void WriteByte(byte value)
        {
            EnsureCapacity(1);
            Buffer[Position++] = value;
            DataLength++;
        }

        public void WriteUInt16(int value)
        {
            WriteSized(value, 2);
        }

        public void WriteInt16(short value)
        {
            WriteSized(value, 2);
        }

        public void WriteInt24(int value)
        {
            WriteSized(value, 3);
        }

        public void WriteInt32(int value)
        {
            WriteSized(value, 4);
        }

        public void WriteUInt32(long value)
        {
            WriteSized(value, 4);
        }

        public void WriteInt64(long value)
        {
            WriteSized(value, 8);
        }

        /// <summary>
        /// Shared path for fixed-width integers: the codec writes v bytes of value at the cursor.
        /// </summary>
        void WriteSized(long value, int v)
        {
            EnsureCapacity(v);
            Codec.WriteValue(value, Buffer, Position, v);
            Position += v;
            DataLength += v;
        }

        public void WriteString(string value)
        {
            WriteBytesWithLength(StringUtil.GetBytes(value));
        }

        public virtual void WriteBytesWithLength(byte[] value)
        {
            WriteSegment(value, 0, value.Length);
        }

        /// <summary>
        /// Reserves room for a 4-byte length written through the codec, followed by the bytes.
        /// ReadLengthPrefixedBytes reads this layout back.
        /// </summary>
        public void WriteSegment(byte[] value, int offset, int length)
        {
            EnsureCapacity(length + 4);
            WriteInt32(length);
            AppendBytes(value, offset, length);
        }

        /// <summary>
        /// Appends count bytes from CryptoUtil.FillRandomBytes in place of caller data.
        /// </summary>
        public void WriteFill(int count)
        {
            EnsureCapacity(count);
            CryptoUtil.FillRandomBytes(Buffer, Position, count);
            Position += count;
            DataLength += count;
        }

        /// <summary>
        /// Guards reads against passing DataLength, not the array length.
        /// </summary>
        protected internal void EnsureAvailable(int count)
        {
            if (Position + count > DataLength)
            {
                throw new TlsException(0, "Packet too short.");
            }
        }

        /// <summary>
        /// Unlike ReadBytes, this does not throw on short data. It copies only what lies before
        /// DataLength and returns that count.
        /// </summary>
        public int ReadInto(byte[] destination, int index, int count)
        {
            count = Math.Min(DataLength - Position, count);

            ArrayHelper.Copy(Buffer, Position, destination, index, count);

            Position += count;

            int result = count;

            return result;
        }

        public byte[] ReadBytes(int count)
        {
            EnsureAvailable(count);

            byte[] array = new byte[count];

            ReadInto(array, 0, count);

            byte[] result = array;

            return result;
        }

        public byte[] ReadRemainingBytes()
        {
            byte[] result = ReadBytes(DataLength - Position);

            return result;
        }

        /// <summary>
        /// Scans from the cursor for a zero byte. For the bytes 'a','b',0 at Position 0, it decodes
        /// two bytes and leaves Position at 3, past the terminator. If no zero appears before
        /// DataLength, it throws and leaves Position unchanged.
        /// </summary>
        public string ReadString()
        {
            int end = 0;

            for (end = Position; end < DataLength && Buffer[end] != 0; end++)
            {
            }

            if (end >= DataLength)
            {
                string message = "Could not find null terminator for string.";
                throw new TlsException(0, message);
            }

            string result = StringUtil.GetString(Buffer, Position, end - Position);
            Position = end + 1;

            return result;
        }

        public byte ReadByte()
        {
            EnsureAvailable(1);
            byte result = Buffer[Position++];

            return result;
        }

        /// <summary>
        /// Checks that v bytes remain, then decodes them through the codec. The casts in the
        /// fixed-width readers below keep only the low bits of this value.
        /// </summary>
        public long ReadSized(int v)
        {
            EnsureAvailable(v);

            long result = Codec.ReadValue(Buffer, Position, v);
            Position += v;

            return result;
        }

        public short ReadInt16()
        {
            short result = (short)ReadSized(2);

            return result;
        }

        public int ReadInt24()
        {
            int result = (int)ReadSized(3);

            return result;
        }

        public int ReadInt32()
        {
            int result = (int)ReadSized(4);

            return result;
        }

        public long ReadInt64()
        {
            long result = ReadSized(8);

            return result;
        }

        public string ReadLengthPrefixedString()
        {
            string result = StringUtil.GetString(ReadLengthPrefixedBytes());

            return result;
        }

        public virtual byte[] ReadLengthPrefixedBytes()
        {
            byte[] result = ReadBytes(ReadInt32());

            return result;
        }

        /// <summary>
        /// The 4-byte prefix counts bits, rounded up to whole bytes, so a prefix of 9 reads (9+7)/8
        /// = 2 bytes and a prefix of 0 reads none.
        /// </summary>
        public virtual byte[] ReadBitBytes()
        {
            byte[] result = ReadBytes((ReadInt32() + 7) / 8);

            return result;
        }

        /// <summary>
        /// Backing array; its length is the capacity, not the amount of data.
        /// </summary>
        protected internal byte[] Buffer = SynchronizedComponent.EmptyBytes;
        /// <summary>
        /// Number of valid bytes from the start of Buffer; reads stop here.
        /// </summary>
        protected internal int DataLength = 0;
        /// <summary>
        /// Set once by CreateCodec; every multi-byte integer read or write goes through it.
        /// </summary>
        protected internal IntegerCodec Codec = null;
        /// <summary>
        /// Cursor shared by reads and writes.
        /// </summary>
        protected internal int Position = 0;
    }

    internal sealed class AlternateBuffer : ByteBuffer4
    {
        internal AlternateBuffer()
        {
        }

        internal AlternateBuffer(byte[] buffer, int index, int length) : this()
        {
            AssignSegment(buffer, index, length);
        }

        internal AlternateBuffer(byte[] buffer) : this(buffer, 0, buffer.Length)
        {
        }

        /// <summary>
        /// Supplies AlternateCodec, so every integer method inherited from ByteBuffer4 uses
        /// StringUtil's little-endian routines.
        /// </summary>
        protected internal override IntegerCodec CreateCodec()
        {
            IntegerCodec result = new AlternateCodec();

            return result;
        }
    }

    /// <summary>
    /// The last parameter of both methods is the width in bytes, and ByteBuffer4 calls them with
    /// widths 2, 3, 4 and 8.
    /// </summary>
    internal abstract class IntegerCodec
    {
        protected IntegerCodec()
        {
        }

        public abstract void WriteValue(long p0, byte[] p1, int p2, int p3);

        public abstract long ReadValue(byte[] p0, int p1, int p2);
    }
    internal sealed class StandardCodec : IntegerCodec
    {
        public override void WriteValue(long a, byte[] b, int c, int d)
        {
            StringUtil.WriteBigEndian(a, b, c, d);
        }

        public override long ReadValue(byte[] a, int b, int c)
        {
            long result = StringUtil.ReadBigEndian(a, b, c);

            return result;
        }
    }

    internal sealed class AlternateCodec : IntegerCodec
    {
        public override void WriteValue(long a, byte[] b, int c, int d)
        {
            StringUtil.WriteLittleEndian(a, b, c, d);
        }

        public override long ReadValue(byte[] a, int b, int c)
        {
            long result = StringUtil.ReadLittleEndian(a, b, c);

            return result;
        }
    }
}
