/*
 * Holds a numeric id with a byte payload, read from a PacketBuffer or serialized as a 16-bit id, a
 * 16-bit payload length and then the payload bytes.
 */
namespace SqlFunctions
{
    internal sealed class IdPayload
    {
        public int Id = 0;
        public byte[] Payload = EncodingConstants.EmptyBytes;

        internal IdPayload(PacketBuffer buffer)
        {
            Id = buffer.ReadInt16();
            // The mask reads the length as unsigned, so a raw 0xFFFF gives 65535 rather than -1.
            int length = buffer.ReadInt16() & 0xFFFF;
            Payload = buffer.ReadBytes(length);
        }

        public IdPayload()
        {
            Id = 0;
        }

        public IdPayload(int id, byte[] payload)
        {
            Id = id;
            Payload = payload;
        }

        public byte[] Serialize()
        {
            AlternatePacketBuffer buffer = new AlternatePacketBuffer();

            buffer.WriteUInt16(Id);

            // A null payload is written as length zero with no bytes.
            int length = (Payload == null) ? 0 : Payload.Length;
            buffer.WriteUInt16(length);

            if (length > 0)
            {
                buffer.WriteBytes(Payload);
            }

            byte[] result = buffer.ToArray();
            return result;
        }

    } // IdPayload
} // SqlFunctions
