/*
 * Duplicates every write into two targets: the original output stream and a CacheFileStream that
 * buffers a copy for the cache. The output is written first, then the cache copy. When
 * IgnoreErrors is true, which is the default, a failure on the cache copy is passed to context.S.O
 * instead of thrown, so the response still gets its data. Close shuts both targets, while
 * CloseCacheFile shuts only the cache copy, which makes CacheFileStream write its buffer to its
 * path. Each target is nulled after closing, so later calls skip it.
 */
using System;

namespace SqlFunctions
{
    internal sealed class CacheTeeStream : StreamWrapper
    {
        private RequestContext context = null;
        public bool IgnoreErrors = true;
        private StreamWrapper output = null;
        private CacheFileStream cacheFile = null;
        public CacheTeeStream(StreamWrapper output, CacheFileStream cacheFile, RequestContext context) : base()
        {
            this.output = output;
            this.cacheFile = cacheFile;
            this.context = context;
        }
        public override void Close()
        {
            bool isMissing = output == null;
            if (!isMissing)
            {
                output.Close();
                output = null;
            }

            isMissing = this.cacheFile == null;
            if (!isMissing)
            {
                this.cacheFile.Close();
                this.cacheFile = null;
            }
        }
        /// <summary>
        /// CacheTag.SaveCache calls this when a request ended without error. The output stream
        /// stays open for its owner.
        /// </summary>
        public void CloseCacheFile()
        {
            bool isMissing = this.cacheFile == null;
            if (!isMissing)
            {
                this.cacheFile.Close();
                this.cacheFile = null;
            }
        }
        public CacheFileStream GetCacheFile()
        {
            CacheFileStream current = this.cacheFile;
            return current;
        }
        public override void Flush()
        {
            bool isMissing = output == null;
            if (!isMissing)
            {
                output.Flush();
            }

            isMissing = this.cacheFile == null;
            if (!isMissing)
            {
                this.cacheFile.Flush();
            }
        }

        public override void Write(byte[] data)
        {
            bool skip = output == null;
            if (!skip)
            {
                output.Write(data);
            }

            skip = this.cacheFile == null;
            if (!skip)
            {
                // With IgnoreErrors false, a cache write failure reaches the caller after the
                // output has already received the data.
                skip = IgnoreErrors;
                if (!skip)
                {
                    this.cacheFile.Write(data);
                }
                else
                {
                    try
                    {
                        this.cacheFile.Write(data);
                    }
                    catch (Exception ex)
                    {
                        context.S.O("Could not write to cache stream.", ex);
                    }
                }
            }
        }
        
		public override void Write(int value)
		{
			bool skip = output == null;
			if (!skip)
			{
				output.Write(value);
			}

			skip = this.cacheFile == null;
			if (!skip)
			{
				// The same error rule as the array overload, applied to a single byte.
				skip = IgnoreErrors;
				if (!skip)
				{
					this.cacheFile.Write(value);
				}
				else
				{
					try
					{
						this.cacheFile.Write(value);
					}
					catch (Exception ex)
					{
						context.S.O("Could not write to cache stream.", ex);
					}
				}
			}
		}
	}
}
