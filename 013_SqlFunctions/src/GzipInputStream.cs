/*
 * An inflater stream that also reads an eight-byte trailer holding a CRC and the stored
 * uncompressed size; GetStoredSize returns that size once the trailer is read.
 */
namespace SqlFunctions {
    internal sealed class GzipInputStream:InflaterInputStream {
        private static int FooterSize = 8;
        private long storedSize;

        internal long GetStoredSize() {
            long size = storedSize;
            return size;
        }

        protected internal override void ReadTrailer() {
            byte[] footer = ReadFooter(FooterSize);
            // Both fields are little-endian and masked to unsigned, so bytes FF FF FF FF give
            // 4294967295 rather than -1. A CRC that differs from checksum.GetPosition() throws
            // code 127.
            long crc = ReadLittleEndian(footer,0,4) & 4294967295L;
            storedSize = ReadLittleEndian(footer,4,4) & 4294967295L;
            bool valid = crc == checksum.GetPosition();
            if (!valid) {
                throw new TlsException(127,"The CRC-32 checksum is incorrect.");
            }
        }

        /// <summary>
        /// Runs the same checks as the base close, except that ReadTrailer is not called.
        /// </summary>
        public override void CloseStream() {
            if (!closed) {
                bool check = expectedCrc == 0;
                if (!check) {
                    check = checksum == null;
                    if (!check) {
                        check = (uint) expectedCrc == checksum.GetPosition();
                        if (!check) {
                            throw new TlsException(127,"The CRC checksum is incorrect.");
                        }
                    }
                }
                check = !(closeBaseStream);
                if (!check) {
                    baseInput.CloseStream();
                }
                closed = true;
            }
        }
    }
}
