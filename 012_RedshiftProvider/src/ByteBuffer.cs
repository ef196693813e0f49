using System;

namespace RedshiftProvider
{
    /// <summary>
    /// Binary buffer with a fixed capacity that tracks its content size.
    /// </summary>
    internal class ByteBuffer
    {
        /// <summary>
        /// Returns byte representation of the content.
        /// </summary>
        /// <returns>Byte array.</returns>
        public byte[] GetBuffer()
        {
            // Returns the backing array itself, not a copy, at full capacity; only the first
            // GetPosition() bytes are content.
            byte[] b = data;
            return b;
        }

        /// <summary>
        /// Returns content size.
        /// </summary>
        /// <returns>Content size.</returns>
        public int GetPosition()
        {
            int b = length;

            return b;
        }

        /// <summary>
        /// Size of the internal buffer.
        /// </summary>
        /// <returns>Size of the internal buffer.</returns>
        public int GetCapacity()
        {
            int b = data.Length;

            return b;
        }

        /// <summary>
        /// Sets content size.
        /// </summary>
        /// <param name="b">New size.</param>
        public void SetPosition(int b)
        {
            // Callers keep this between 0 and GetCapacity(); Write uses it as the next write
            // offset.
            length = b;
        }

        /// <summary>
        /// Resets the buffer and returns it to its pool.
        /// </summary>
        public void Release()
        {
            // Length is reset before the buffer goes back to the pool, so the next user starts
            // empty; the old bytes stay in the array.
            length = 0;

            if (pool != null)
            {
                pool.Return(this);
            }
        }

        /// <summary>
        /// Append byte array.
        /// </summary>
        /// <param name="b">Array of bytes.</param>
        /// <param name="c">Start index.</param>
        /// <param name="d">Length.</param>
        public void Write(byte[] b, int c, int d)
        {
            // Overfilling throws before anything is copied, so length stays as it was. Example:
            // capacity 10, length 8, d 3 throws.
            if (!(GetPosition() + d <= GetCapacity()))
            {
                throw new Exception("Buffer size is not enough.");
            }

            SystemHelper.CopyArray(b, c, data, length, d);

            length += d;
        }

        /// <summary>
        /// Makes clone of the buffer.
        /// </summary>
        /// <param name="b">Size.</param>
        /// <returns>Clone</returns>
        public ByteBuffer Duplicate(int b)
        {
            // The copy has no pool, so Release on it only resets its length. b must not exceed
            // this buffer's capacity.
            ByteBuffer c = new ByteBuffer(b, null);
            SystemHelper.CopyArray(data, 0, c.GetBuffer(), 0, b);

            c.SetPosition(b);

            ByteBuffer d = c;

            return d;
        }

        // common data
        private byte[] data;

        private int length;

        private ObjectPool pool;

        // constructs
        public ByteBuffer(int b, ObjectPool c)
        {
            data = new byte[b];
            length = 0;

            pool = c;
        }
    }
}
