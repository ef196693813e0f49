/*
 * Accumulates bytes in a growable array, with length marking how much of it is in use, and offers
 * chained append, remove and reset calls. When more room is needed, the array is reallocated to
 * the required size plus a quarter and the used bytes are carried over. TakeCompleteText lets a
 * caller feed UTF-8 in arbitrary chunks: it decodes and removes every complete character from the
 * front and keeps any trailing partial sequence for the next append. GetString decodes everything
 * with the configurable encoding and leaves the contents in place.
 */
using SqlFunctions;
using System;

namespace SqlFunctions
{
    internal class ByteBuffer
    {
        private byte[] buffer;

        /// <summary>
        /// length counts the used bytes at the front of buffer. initialCapacity is -1 after the
        /// parameterless constructor, which tells Reset to keep a grown array instead of shrinking
        /// it.
        /// </summary>
        private int length, initialCapacity;

        private string encoding = "utf-8";

        private bool collectOnGrow = false;

        // Constructor
        public ByteBuffer()
        {
            buffer = new byte[256];
            initialCapacity = -1;
        }

        public ByteBuffer(int capacity)
        {
            buffer = new byte[capacity];
            initialCapacity = capacity;
        }

        public ByteBuffer SetEncoding(string name)
        {
            encoding = name;

            ByteBuffer self = this;
            return self;
        }

        public void Reset()
        {
            length = 0;
            // After growth, a buffer built with an explicit capacity gets a fresh array of that
            // size, while one built with the parameterless constructor keeps its larger array.
            bool test = (initialCapacity == -1 || buffer.Length == initialCapacity);
            if (test)
            {
            }
            else
            {
                buffer = new byte[initialCapacity];
            }
        }

        public ByteBuffer Append(byte[] data)
        {
            ByteBuffer self = this.AppendRange(data, 0, data.Length);
            return self;
        }

        /// <summary>
        /// end is exclusive, so bytes start through end-1 of data are added; a null data array
        /// leaves the buffer unchanged.
        /// </summary>
        public ByteBuffer AppendRange(byte[] data, int start, int end)
        {
            int count;
            ByteBuffer self;

            bool test = data == null;
            if (test)
            {
            }
            else
            {
                count = end - start;
                this.EnsureCapacity(count);
                Clock.CopyBytes(data, start, this.buffer, this.length, count);
                this.length += count;
            }
            self = this;
            return self;
        }

        public ByteBuffer AppendByte(byte value)
        {
            this.EnsureCapacity(1);
            buffer[length++] = value;
            ByteBuffer self;

            self = this;
            return self;
        }

        public ByteBuffer Remove(int start, int end)
        {
            ByteBuffer self;

            // An empty, reversed or out-of-range span is ignored. Otherwise the bytes from end
            // onward move down to start: with length 8, Remove(2, 5) shifts bytes 5..7 to 2..4 and
            // leaves length 5.
            bool test = (0 > start || start >= end || end > this.length);
            if (test)
            {
            }
            else
            {
                Clock.CopyBytes(this.buffer, end, this.buffer, start, this.length - end);
                this.length -= (end - start);
            }

            self = this;
            return self;
        }

        private void EnsureCapacity(int count)
        {
            int required = this.length + count;

            byte[] grown;

            bool test;

            test = buffer.Length >= required;
            if (test)
            {
                return;
            }

            // With length 256 and 10 more bytes, required is 266 and the new array holds 266 + 66
            // = 332 bytes.
            grown = new byte[required + required / 4];
            Clock.CopyBytes(buffer, 0, grown, 0, length);
            buffer = grown;

            test = collectOnGrow;
            if (test)
            {
                System.GC.Collect();
            }
        }

        public byte[] ToArray()
        {
            byte[] copy = new byte[length];
            Clock.CopyBytes(buffer, 0, copy, 0, length);

            byte[] result;

            result = copy;

            return result;
        }

        public static byte[] EmptyBytes = new byte[0];
        /// <summary>
        /// Lead-byte prefixes for UTF-8 sequences of 2 to 6 bytes; the entry at 1-based position i
        /// means i continuation bytes follow the lead.
        /// </summary>
        static byte[] leadByteMasks = new byte[] {
            192,
            224,
            240,
            248,
            252
        };

        public int Length()
        {
            int count;

            count = length;

            return count;
        }

        public string TakeCompleteText()
        {
            int trailing = 0;
            int pending = 0;
            byte current;

            bool found;

            int maskIndex;

            string decoded, result;

            bool test = !(length == 0);
            if (!test)
            {
                result = "";
            }
            else
            {
                // Walks back from the last byte over continuation bytes until it meets an ASCII
                // byte, which leaves nothing pending, or a lead byte.
                do
                {
                    current = buffer[length - 1 - trailing];
                    test = !((current & 128) == 0);
                    if (!test)
                    {
                        break;
                    }

                    found = false;
                    // The longest prefix is tried first because a 3-byte lead such as 0xE2 also
                    // satisfies the 2-byte mask.
                    for (maskIndex = leadByteMasks.Length; maskIndex > 0; maskIndex--)
                    {
                        test = ((current & leadByteMasks[maskIndex - 1]) == leadByteMasks[maskIndex - 1]);
                        if (test)
                        {
                            // A lead byte followed by all the continuation bytes it needs is
                            // complete; otherwise the lead and its trailing bytes are held back.
                            // For a buffer ending E2 82, the lead is found at trailing 1 but needs
                            // 2, so pending is 2.
                            pending = ((maskIndex - trailing) == 0) ? 0 : (trailing + 1);
                            found = true;
                            break;
                        }
                    }
                    test = found;
                    if (test)
                    {
                        break;
                    }
                } while ((test = ((++trailing) < length)));

                // Decoding here is always UTF-8, whatever SetEncoding chose; Remove then moves the
                // held-back partial bytes to the front.
                decoded = StringUtil.DecodeBytes(buffer, 0, length - pending, "utf-8");
                this.Remove(0, length - pending);

                result = decoded;
            }
            return result;
        }

        public string GetString()
        {
            string text = StringUtil.DecodeBytes(buffer, 0, length, encoding);
            return text;
        }
    }
}
