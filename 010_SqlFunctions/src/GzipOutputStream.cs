/*
 * Adds gzip framing around the deflate stream of its base class. WriteHeader emits the magic
 * bytes, compression method 8, the flags, a modification time in seconds and two further bytes,
 * plus an optional zero-terminated name and comment. WriteFooter emits the CRC and the input
 * length. Write passes each chunk to the base class and also into crc and totalInput, so both
 * describe the uncompressed data.
 */
namespace SqlFunctions
{
    internal sealed class GzipOutputStream : ZlibDeflateBase
    {
        internal long totalInput;
        private static byte[] GzipMagic = new byte[] { 0x1F, 0x8B };
        internal long modificationTime = 0L;
        private string comment = "";
        private string fileName = "";
        private string encodingName = "";
        private Crc32Calculator crc = new Crc32Calculator();

        internal void SetModTime(long milliseconds)
        {
            // Example: 1500 ms is stored as 1 s.
            modificationTime = milliseconds / 1000L;
        }

        internal GzipOutputStream(IStreamSource target, string encodingName, IByteSink progress)
        {
            this.v = new BufferedZipSink(target, progress);
            this.egc = new FilteredCompressor(this.v);
            this.T = false;
            totalInput = 0L;
            this.encodingName = encodingName;
        }

        public GzipOutputStream(IStreamSource target) : this(target, "", null)
        {
        }

        internal protected override void WriteHeader()
        {
            this.v.Write(GzipMagic, 0, 2);
            this.v.WriteByte(8);
            int flags = 0;

            if (comment.Length > 0)
            {
                // Flag bits follow gzip: 16 marks a comment and 8 a file name. The name is written
                // before the comment below, matching the order gzip expects.
                flags |= 16;
            }

            if (this.fileName.Length > 0)
            {
                flags |= 8;
            }

            this.v.WriteByte(flags);

            // A zero time means none was set, so the current time is taken when the header is
            // written.
            if (modificationTime == 0L)
            {
                this.SetModTime(UnixTimeConverter.ToUnixMilliseconds(System.DateTime.Now.Ticks));
            }

            this.r((int)(this.modificationTime & 0xFFFFFFFF));
            this.v.WriteByte(0);
            this.v.WriteByte(255);

            if (this.fileName.Length > 0)
            {
                byte[] nameBytes = StringHelper.nn(this.encodingName) ? StringHelper.ta(fileName) : StringHelper.Cd(fileName, encodingName);
                this.v.Write(nameBytes, 0, nameBytes.Length);
                this.v.WriteByte(0);
            }

            if (this.comment.Length > 0)
            {
                byte[] commentBytes = StringHelper.nn(this.encodingName) ? StringHelper.ta(comment) : StringHelper.Cd(comment, encodingName);
                this.v.Write(commentBytes, 0, commentBytes.Length);
                this.v.WriteByte(0);
            }
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            base.Write(buffer, offset, count);
            this.crc.Write(buffer, offset, count);
            this.totalInput += count;
        }

        internal protected override void WriteFooter()
        {
            // Both values are cut to their low 32 bits, so a length of 2^32 + 5 is recorded as 5.
            this.r((int)(this.crc.Length() & 0xFFFFFFFF));
            this.r((int)(this.totalInput & 0xFFFFFFFF));
        }
    }
}
