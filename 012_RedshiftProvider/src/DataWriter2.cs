using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace RedshiftProvider
{
    /// <summary>
    /// Abstract binary output buffer.
    /// </summary>
    internal abstract class DataWriter2 : WriterCore
    {
        // put binary value
        /// <summary>
        /// Output 1 byte value.
        /// </summary>
        /// <param name="b">The value to be outputted.</param>
        public void WriteByte(int b)
        {
            // Only the low 8 bits are kept: WriteByte(0x1FF) writes FF.
            buffer[0] = (byte)(b & 0xFF);
            // WriteRaw must be done with the scratch bytes before it returns, because the next
            // write overwrites them.
            WriteRaw(buffer, 0, 1);
        }


        /// <summary>
        /// Output 16 bit unsigned value (2 bytes). Most significant byte goes first.
        /// </summary>
        /// <param name="b">The value to be outputted.</param>
        public void WriteInt16BigEndian(int b)
        {
            // Bits above 16 are dropped and negative values keep their two's-complement low bytes:
            // 0x1234 writes 12 34, and -1 writes FF FF.
            buffer[1] = (byte)(b & 0xFF);
            buffer[0] = (byte)((b >> 8) & 0xFF);
            WriteRaw(buffer, 0, 2);
        }


        /// <summary>
        /// Output 24 bit unsigned value (3 bytes). Most significant byte goes first.
        /// </summary>
        /// <param name="b">The value to be outputted.</param>
        public void WriteInt24BigEndian(int b)
        {
            // Example: 0x123456 writes 12 34 56; anything above bit 23 is discarded.
            buffer[2] = (byte)(b & 0xFF);
            buffer[1] = (byte)((b >> 8) & 0xFF);
            buffer[0] = (byte)((b >> 16) & 0xFF);
            WriteRaw(buffer, 0, 3);
        }


        /// <summary>
        /// Output 32 bit unsigned value (4 bytes). Most significant byte goes first.
        /// </summary>
        /// <param name="b">The value to be outputted.</param>
        public void WriteInt32BigEndian(int b)
        {
            // Example: 0x01020304 writes 01 02 03 04.
            buffer[3] = (byte)(b & 0xFF);
            buffer[2] = (byte)((b >> 8) & 0xFF);
            buffer[1] = (byte)((b >> 16) & 0xFF);
            buffer[0] = (byte)((b >> 24) & 0xFF);
            WriteRaw(buffer, 0, 4);
        }


        /// <summary>
        /// Output 64 bit unsigned value (8 bytes). Most significant byte goes first.
        /// </summary>
        /// <param name="b">The value to be outputted.</param>
        public void WriteInt64BigEndian(long b)
        {
            // The shifts are done on a long, so all 64 bits reach the output: 0x0102030405060708
            // writes 01 through 08 in that order.
            buffer[7] = (byte)(b & 0xFF);
            buffer[6] = (byte)((b >> 8) & 0xFF);
            buffer[5] = (byte)((b >> 16) & 0xFF);
            buffer[4] = (byte)((b >> 24) & 0xFF);
            buffer[3] = (byte)((b >> 32) & 0xFF);
            buffer[2] = (byte)((b >> 40) & 0xFF);
            buffer[1] = (byte)((b >> 48) & 0xFF);
            buffer[0] = (byte)((b >> 56) & 0xFF);
            WriteRaw(buffer, 0, 8);
        }


        /// <summary>
        /// Output 16 bit unsigned value (2 bytes). Least significant byte goes first.
        /// </summary>
        /// <param name="b">The value to be outputted.</param>
        public void WriteInt16LittleEndian(int b)
        {
            // Example: 0x1234 writes 34 12.
            buffer[0] = (byte)(b & 0xFF);
            buffer[1] = (byte)((b >> 8) & 0xFF);
            WriteRaw(buffer, 0, 2);
        }


        /// <summary>
        /// Output 24 bit unsigned value (3 bytes). Least significant byte goes first.
        /// </summary>
        /// <param name="b">The value to be outputted.</param>
        public void WriteInt24LittleEndian(int b)
        {
            buffer[0] = (byte)(b & 0xFF);
            buffer[1] = (byte)((b >> 8) & 0xFF);
            buffer[2] = (byte)((b >> 16) & 0xFF);
            WriteRaw(buffer, 0, 3);
        }


        /// <summary>
        /// Output 32 bit unsigned value (4 bytes). Least significant byte goes first.
        /// </summary>
        /// <param name="b">The value to be outputted.</param>
        public void WriteInt32LittleEndian(int b)
        {
            // Example: 0x01020304 writes 04 03 02 01.
            buffer[0] = (byte)(b & 0xFF);
            buffer[1] = (byte)((b >> 8) & 0xFF);
            buffer[2] = (byte)((b >> 16) & 0xFF);
            buffer[3] = (byte)((b >> 24) & 0xFF);
            WriteRaw(buffer, 0, 4);
        }


        /// <summary>
        /// Output 64 bit unsigned value (8 bytes). Least significant byte goes first.
        /// </summary>
        /// <param name="b">The value to be outputted.</param>
        public void WriteInt64LittleEndian(long b)
        {
            buffer[0] = (byte)(b & 0xFF);
            buffer[1] = (byte)((b >> 8) & 0xFF);
            buffer[2] = (byte)((b >> 16) & 0xFF);
            buffer[3] = (byte)((b >> 24) & 0xFF);
            buffer[4] = (byte)((b >> 32) & 0xFF);
            buffer[5] = (byte)((b >> 40) & 0xFF);
            buffer[6] = (byte)((b >> 48) & 0xFF);
            buffer[7] = (byte)((b >> 56) & 0xFF);
            WriteRaw(buffer, 0, 8);
        }

        public void WriteByteArray(Byte[] b)
        {
            // Writes the whole array, so the array must not be null.
            WriteRaw(b, 0, b.Length);
        }

        /// <summary>
        /// Output string bytes in the given encoding (content only, not length).
        /// </summary>
        /// <param name="b">The value to be outputted.</param>
        /// <param name="c">The encoding.</param>
        /// <returns>Number of bytes written.</returns>
        public int WriteString(string b, Encoding c)
        {
            // Callers pass a non-null string: for null, GetStringBytes returns null and
            // WriteByteArray then reads its Length. An empty string writes nothing and returns 0.
            byte[] d = GetStringBytes(b, c);
            WriteByteArray(d);
            int e = d.Length;
            return e;
        }

        /// <summary>
        /// Output Float. Most significant byte goes first.
        /// </summary>
        /// <param name="b">The value to be outputted.</param>
        public void WriteFloatBigEndian(float b)
        {
            byte[] c = GetFloatBytes(b);

            // BitConverter gives the bytes in host order; reversing swaps that order end for end.
            c = ReverseBytes(c);

            WriteByteArray(c);
        }

        /// <summary>
        /// Output Float.
        /// </summary>
        /// <param name="b">The value to be outputted.</param>
        public void WriteFloat(float b)
        {
            // Written in the order BitConverter gives, with no reversal.
            byte[] c = GetFloatBytes(b);

            WriteByteArray(c);
        }

        /// <summary>
        /// Output Double. Most significant byte goes first.
        /// </summary>
        /// <param name="b">The value to be outputted.</param>
        public void WriteDoubleBigEndian(double b)
        {
            byte[] c = GetDoubleBytes(b);

            c = ReverseBytes(c);

            WriteByteArray(c);
        }

        /// <summary>
        /// Output Double.
        /// </summary>
        /// <param name="b">The value to be outputted.</param>
        public void WriteDouble(double b)
        {
            byte[] c = GetDoubleBytes(b);

            WriteByteArray(c);
        }


        // utilities
        /// <summary>
        /// Turns float value to bytes.
        /// </summary>
        /// <param name="b">The float.</param>
        /// <returns>Array of bytes.</returns>
        public static Byte[] GetFloatBytes(float b)
        {
            // Always 4 bytes.
            byte[] c = System.BitConverter.GetBytes((float)b);

            byte[] d = c;

            return d;
        }

        /// <summary>
        /// Turns double value to bytes.
        /// </summary>
        /// <param name="b">The double.</param>
        /// <returns>Array of bytes.</returns>
        public static Byte[] GetDoubleBytes(double b)
        {
            // Always 8 bytes.
            byte[] c = System.BitConverter.GetBytes((double)b);

            byte[] d = c;

            return d;
        }

        /// <summary>
        /// Turns string value to array of bytes.
        /// </summary>
        /// <param name="b">The string.</param>
        /// <param name="c">The encoding.</param>
        /// <returns>Array of bytes.</returns>
        public static Byte[] GetStringBytes(string b, Encoding c)
        {
            Byte[] e;
            if (b == null)
            {
                // Null in gives null out, not an empty array.
                e = null;
            }
            else
            {
                try
                {
                    e = c.GetBytes(b);
                }
                catch (Exception d)
                {
                    // Encoding failures surface as IOException carrying only the message; the
                    // original exception is not attached.
                    throw new System.IO.IOException(LocalizedMessages.GetMessage(d));
                }
            }

            return e;
        }

        /// <summary>
        /// Throw IOException if stream write errors.
        /// </summary>
        protected void ThrowWriteError(Exception b)
        {
            // Every path throws, so this never returns normally and code after a call to it does
            // not run.
            if (b != null)
            {
                string c = "";
                c = b.Message;
                throw new System.IO.IOException(c);
            }
            else
            {
                throw new System.IO.IOException("Cannot write bytes to the stream.");
            }
        }

        /// <summary>
        /// Reverse the byte array sequence.
        /// </summary>
        /// <param name="b">Input array.</param>
        /// <returns>Result.</returns>
        public static Byte[] ReverseBytes(Byte[] b)
        {
            // A new array is built and the input is left unchanged; an empty input gives an empty
            // result.
            byte[] c = new byte[b.Length];
            int j = b.Length - 1;

            foreach (byte i in b)
            {
                // Fills from the end: {1, 2, 3} becomes {3, 2, 1}.
                c[j--] = i;
            }
            byte[] d = c;

            return d;
        }

        /// <summary>
        /// Writes bytes.
        /// </summary>
        /// <param name="b">Byte buffer.</param>
        /// <param name="c">Start element in the buffer.</param>
        /// <param name="d">Length.</param>
        public abstract void WriteRaw(byte[] b, int c, int d);

        /// <summary>
        /// Gets the bytes written count.
        /// </summary>
        /// <returns>Written count.</returns>
        public abstract int ReadLength();

        /// <summary>
        /// Gets the data.
        /// </summary>
        /// <returns>The data.</returns>
        public abstract Byte[] GetBytes();

        public abstract void Flush();

        // common data
        private Byte[] buffer;

        // constructors
        protected DataWriter2()
        {
            // The 255-byte scratch array is shared by every fixed-width write below, which use at
            // most its first 8 bytes, so one instance must not be written from two threads at
            // once.
            this.buffer = new byte[255];
        }
    }
}
