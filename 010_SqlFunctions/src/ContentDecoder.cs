using System;
using System.IO.Compression;

namespace SqlFunctions
{
    internal sealed class ContentDecoder
    {
        private bool rawMode = true;

        private Inflater inflater = null;

        private DeflateDecoder deflateDecoder = null;

        private ByteBuffer5 gzipHeader = null;

        private ByteBuffer5 output = null;

        private byte[] chunk = null;

        private string encoding = null;

        private IStreamSource compressedOutput = null;

        private bool finished = false;

        private ByteBuffer5 zlibHeader = null;

        public void Reset()
        {
            this.inflater = null;
            this.deflateDecoder = null;
            this.gzipHeader = null;
            this.output = null;
            this.chunk = null;
            this.encoding = null;
            this.compressedOutput = null;
            this.zlibHeader = null;
        }

        public bool IsRawMode()
        {
            bool result = this.rawMode;
            return result;
        }

        public void SetRawMode(bool value)
        {
            this.rawMode = value;
        }

        public string GetEncoding()
        {
            string result = this.encoding;
            return result;
        }

        public void Initialize(string contentEncoding)
        {
            bool unsupported = !contentEncoding.Equals("gzip") && !contentEncoding.Equals("deflate");
            if (!unsupported)
            {
                this.gzipHeader = (contentEncoding.Equals("gzip") ? new ByteBuffer5() : null);
                this.zlibHeader = (contentEncoding.Equals("deflate") ? new ByteBuffer5() : null);
                this.chunk = new byte[65536];
                this.output = new ByteBuffer5();
                bool useInflater = !this.rawMode;
                if (!useInflater)
                {
                    this.deflateDecoder = new DeflateDecoder();
                }
                else
                {
                    this.inflater = new Inflater();
                }
                this.encoding = contentEncoding;
            }
        }

        public bool TryDecode(byte[] data, int offset, int count)
        {
            bool noGzipHeader = this.gzipHeader == null;
            if (!noGzipHeader)
            {
                this.gzipHeader.C(data, offset, count);
                int position = 0;
                byte[] header = this.gzipHeader.K();
                if (position + 3 > header.Length)
                {
                    return false;
                }
                bool validMagic = header[position++] == 31 && header[position++] == 139 && header[position++] == 8;
                if (!validMagic)
                {
                    throw new CryptoException(102, "The GZIP header is invalid.");
                }
                if (position + 7 > header.Length)
                {
                    return false;
                }
                int flags = header[position++];
                if ((flags & 224) != 0)
                {
                    throw new CryptoException(102, "The GZIP header is invalid.");
                }
                position += 4;
                position++;
                position++;
                if ((flags & 4) != 0)
                {
                    if (position + 2 > header.Length)
                    {
                        return false;
                    }
                    int low = header[position++];
                    int high = header[position++];
                    int extraLength = low + (high << 8);
                    if (position + extraLength > header.Length)
                    {
                        return false;
                    }
                    for (int i = 0; i < extraLength; i++)
                    {
                        position++;
                    }
                }
                if ((flags & 8) != 0)
                {
                    bool more;
                    do
                    {
                        more = position < header.Length && header[position++] != 0;
                    }
                    while (more);
                    if (position >= header.Length)
                    {
                        return false;
                    }
                }
                if ((flags & 16) != 0)
                {
                    bool more;
                    do
                    {
                        more = position < header.Length && header[position++] != 0;
                    }
                    while (more);
                    if (position >= header.Length)
                    {
                        return false;
                    }
                }
                if ((flags & 2) != 0)
                {
                    if (position + 2 > header.Length)
                    {
                        return false;
                    }
                    position++;
                    position++;
                }
                data = StringHelper.r(header, position, header.Length - position);
                count = data.Length;
                offset = 0;
                this.gzipHeader = null;
                this.zlibHeader = null;
            }
            bool hasZlibHeader = this.zlibHeader != null;
            if (hasZlibHeader)
            {
                this.zlibHeader.C(data, offset, count);
                if (this.zlibHeader.J() < 2)
                {
                    return false;
                }
                int method = this.zlibHeader.Br(0) & 255;
                int level = this.zlibHeader.Br(1) & 255;
                bool keepAll = !(method == 120 && (level == 1 || level == 94 || level == 156 || level == 218));
                if (!keepAll)
                {
                    data = this.zlibHeader.Bl(2);
                }
                else
                {
                    data = this.zlibHeader.K();
                }
                count = data.Length;
                offset = 0;
                this.zlibHeader = null;
            }
            int read = 0;
            this.output.x();
            bool useInflater = !this.rawMode;
            if (!useInflater)
            {
                this.deflateDecoder.Feed(data, offset, count);
                do
                {
                    read = this.deflateDecoder.Inflate(this.chunk, 0, this.chunk.Length);
                    this.output.C(this.chunk, 0, read);
                }
                while (this.deflateDecoder.GetAvailable() > 0);
            }
            else
            {
                this.inflater.SetInput(data, offset, count);
                do
                {
                    read = this.inflater.Inflate(this.chunk, 0, this.chunk.Length);
                    this.output.C(this.chunk, 0, read);
                }
                while (this.inflater.GetWindowByte() > 0);
            }
            return true;
        }

        public byte[] GetOutputBytes()
        {
            byte[] result = this.output.v();
            return result;
        }

        public int GetOutputLength()
        {
            int result = this.output.J();
            return result;
        }

        public byte[] GetOutputBuffer()
        {
            byte[] result = this.output.K();
            return result;
        }

        public bool IsFinished()
        {
            bool result = this.finished;
            return result;
        }

        public void SetFinished(bool value)
        {
            this.finished = value;
        }

        public IStreamSource GetCompressedOutput()
        {
            IStreamSource result = this.compressedOutput;
            return result;
        }

        public IStreamSource Compress(byte[] data, IStreamSource source)
        {
            this.compressedOutput = null;
            ByteCollector collector = new ByteCollector();
            GZipStream gzip = new GZipStream(collector, CompressionMode.Compress);
            IStreamSource result;
            bool noData = data == null || data.Length <= 0;
            if (!noData)
            {
                gzip.Write(data, 0, data.Length);
            }
            bool hasSource = source != null;
            if (hasSource)
            {
                byte[] buffer = new byte[4096];
                int count;
                while ((count = source.wD(buffer, 0, buffer.Length)) > 0)
                {
                    gzip.Write(buffer, 0, count);
                }
            }
            gzip.Close();
            this.compressedOutput = new ByteArrayStream(collector.d());
            result = this.compressedOutput;
            return result;
        }
    }
}
