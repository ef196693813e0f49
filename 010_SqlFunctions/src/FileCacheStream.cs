/*
 * Collects everything written to it in an in-memory ByteBuffer2 and writes the whole buffer to the
 * named file through the context's "file.service" only when closed. TeeStream fills it during a
 * request, and CacheElement.CompleteCacheWrite triggers the close that produces the file.
 */
using System.IO;

namespace SqlFunctions
{
    internal sealed class FileCacheStream : StreamWrapper
    {
        private ByteBuffer2 buffer = null;
        private string cacheKey = null;
        private bool inMemory = true;
        private RequestContext context = null;
        private string fileName = null;
        public FileCacheStream(string fileName, RequestContext context)
        {
            // The constructor clears inMemory, so Close writes to the file whenever a file name is
            // set.
            this.inMemory = false;
            buffer = new ByteBuffer2();
            this.context = context;
            this.fileName = fileName;
        }

        /// <summary>
        /// Unlike the base method, this returns the target file name rather than bytes.
        /// </summary>
        public new string ToArray2()
        {
            string name = fileName;
            return name;
        }

        public string GetCacheKey()
        {
            string key = cacheKey;
            return key;
        }

        public void SetFileName(string name)
        {
            fileName = name;
        }

        public void SetCacheKey(string key)
        {
            cacheKey = key;
        }

        /// <summary>
        /// Opens the target with "wf" and writes the full buffer in one call. A LogException from
        /// the file service becomes an IOException; with a null fileName, nothing is written.
        /// </summary>
        public override void Close()
        {
            byte[] data = buffer.q();
            IFileSystem fileSystem;
            StreamWrapper output;
            bool skip = this.inMemory || fileName == null;
            if (!skip)
            {
                fileSystem = (IFileSystem)context.ek("file.service");
                try
                {
                    output = (StreamWrapper)fileSystem.OpenWrite(fileName, "wf", true);
                    output.WriteRange(data, 0, data.Length);
                    output.Close();
                }
                catch (LogException ex)
                {
                    throw new IOException(ex.GetBaseMessage());
                }
            }
        }

        public override void Write(byte[] data)
        {
            buffer.h(data);
        }

        public override void Write(int value)
        {
            buffer.J(value);
        }
    }
}
