/*
 * Duplicates each write to a main output stream and to a FileCacheStream, so the content is
 * captured for the file cache as it is produced. CacheElement.Visit builds it over context.JD()
 * when a cache is stale. CacheElement.CompleteCacheWrite calls CloseCacheStream, which closes only
 * the cache side and so makes FileCacheStream write its buffer to the cache file.
 */
using System;

namespace SqlFunctions
{
    internal sealed class TeeStream : StreamWrapper
    {
        private RequestContext context = null;
        /// <summary>
        /// When true, which is the default, failures on the cache side are logged and the main
        /// output is unaffected; when false, they propagate to the caller.
        /// </summary>
        public bool SuppressWriteErrors = true;
        private StreamWrapper output = null;
        private FileCacheStream cacheStream = null;
        public TeeStream(StreamWrapper output, FileCacheStream cacheStream, RequestContext context)
        {
            this.output = output;
            this.cacheStream = cacheStream;
            this.context = context;
        }

        /// <summary>
        /// Both sides are closed and then nulled, so a second Close, or a Close after
        /// CloseCacheStream, skips the parts already closed.
        /// </summary>
        public override void Close()
        {
            bool isNull = output == null;
            if (!isNull)
            {
                output.Close();
                output = null;
            }

            isNull = cacheStream == null;
            if (!isNull)
            {
                cacheStream.Close();
                cacheStream = null;
            }
        }

        public void CloseCacheStream()
        {
            bool isNull = cacheStream == null;
            if (!isNull)
            {
                cacheStream.Close();
                // Nulling the field sends later writes only to the main output and makes repeated
                // calls harmless.
                cacheStream = null;
            }
        }

        public FileCacheStream GetCacheStream()
        {
            FileCacheStream stream = cacheStream;
            return stream;
        }

        public override void Flush()
        {
            bool isNull = output == null;
            if (!isNull)
            {
                output.Flush();
            }

            isNull = cacheStream == null;
            if (!isNull)
            {
                cacheStream.Flush();
            }
        }

        public override void Write(byte[] data)
        {
            bool flag = output == null;
            if (!flag)
            {
                // The main output is written first without any guard, so its exceptions always
                // propagate and the cache side is then skipped.
                output.Write(data);
            }

            flag = cacheStream == null;
            if (!flag)
            {
                flag = this.SuppressWriteErrors;
                if (!flag)
                {
                    cacheStream.Write(data);
                }
                else
                {
                    try
                    {
                        cacheStream.Write(data);
                    }
                    catch (Exception ex)
                    {
                        // The logged error does not stop the request. The cache buffer may now be
                        // missing data, yet it is still written when it is closed.
                        context.bwq.G("Could not write to cache stream.", ex);
                    }
                }
            }
        }

        public override void Write(int value)
        {
            bool flag = output == null;
            if (!flag)
            {
                output.Write(value);
            }

            flag = cacheStream == null;
            if (!flag)
            {
                flag = this.SuppressWriteErrors;
                if (!flag)
                {
                    cacheStream.Write(value);
                }
                else
                {
                    try
                    {
                        cacheStream.Write(value);
                    }
                    catch (Exception ex)
                    {
                        context.bwq.G("Could not write to cache stream.", ex);
                    }
                }
            }
        }
    }
}
