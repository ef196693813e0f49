using System.IO;
using System.IO.Compression;

namespace SqlFunctions
{
    internal sealed class DeflateDecoder
    {
        private MemoryStream input = new MemoryStream();

        private DeflateStream deflateStream = null;

        private int lastCount = 0;

        public DeflateDecoder()
        {
            this.deflateStream = new DeflateStream(this.input, CompressionMode.Decompress);
        }

        public void Feed(byte[] data, int offset, int count)
        {
            long position = this.input.Position;
            this.input.Seek(0L, SeekOrigin.End);
            this.input.Write(data, offset, count);
            this.input.Seek(position, SeekOrigin.Begin);
            this.lastCount = count;
        }

        public int Inflate(byte[] buffer, int offset, int count)
        {
            this.lastCount = this.deflateStream.Read(buffer, offset, count);
            int result = this.lastCount;
            return result;
        }

        public int GetAvailable()
        {
            int result;
            bool nothingRead = this.lastCount == 0;
            if (nothingRead)
            {
                result = 0;
            }
            else
            {
                result = (int)this.input.Length;
            }
            return result;
        }
    }
}
