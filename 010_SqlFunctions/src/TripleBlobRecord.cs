/*
 * Groups a tag, flags and three byte arrays and serializes them as 32-bit fields in the order tag,
 * first length, first bytes, flags, second length, second bytes, third length, third bytes. Flags
 * sit between the first and second blobs, so anything reading the output must follow this exact
 * order.
 */
using System;

namespace SqlFunctions
{
    internal sealed class TripleBlobRecord
    {
        public int Tag = 0;
        public int Flags = 0;
        public byte[] FirstBlob;
        public byte[] SecondBlob;
        public byte[] ThirdBlob;

        public byte[] Serialize()
        {
            AlternatePacketBuffer buffer = new AlternatePacketBuffer();

            buffer.WriteUInt32(Tag);

            // A null blob is written as a zero length with no bytes following.
            int firstLength = (FirstBlob == null) ? 0 : FirstBlob.Length;
            buffer.WriteUInt32(firstLength);

            if (firstLength > 0)
            {
                buffer.WriteBytes(FirstBlob);
            }

            buffer.WriteUInt32(Flags);
            int secondLength = (SecondBlob == null) ? 0 : SecondBlob.Length;
            buffer.WriteUInt32(secondLength);
            if (secondLength > 0)
            {
                buffer.WriteBytes(SecondBlob);
            }

            int thirdLength = (ThirdBlob == null) ? 0 : ThirdBlob.Length;
            buffer.WriteUInt32(thirdLength);
            if (thirdLength > 0)
            {
                buffer.WriteBytes(ThirdBlob);
            }

            byte[] result = buffer.ToArray();
            return result;
        }

    } // TripleBlobRecord
} // SqlFunctions
