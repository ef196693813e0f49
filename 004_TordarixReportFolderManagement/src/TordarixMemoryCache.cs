/*
 * Wraps a named System.Runtime.Caching MemoryCache with get, set, remove and clear operations.
 * Entries get a one-hour sliding expiration unless the caller says otherwise. Clear throws away
 * all entries at once by disposing the inner cache and creating a new one under the same name.
 */
using System;
using System.Runtime.Caching;

namespace Tordarix.ReportFolderManagement
{
    public class TordarixMemoryCache : IDisposable
    {
        private MemoryCache _memoryCache;
        private string Name;

        public TimeSpan DefaultSlidingExpireTime { set; get; }
        public TordarixMemoryCache(string name)
        {
            Name = name;
            _memoryCache = new MemoryCache(Name);
            DefaultSlidingExpireTime = TimeSpan.FromHours(1);
        }

        public object GetOrDefault(string key)
        {
            // Returns null when the key is absent or has expired.
            return _memoryCache.Get(key);
        }

        /// <summary>
        /// An absolute expiry wins when both are given, and the sliding value is then ignored. For
        /// example, absolute 10 minutes and sliding 5 minutes makes the entry expire 10 minutes
        /// from now, however often it is read.
        /// </summary>
        public void Set(string key, object value, TimeSpan? slidingExpireTime = null, TimeSpan? absoluteExpireTime = null)
        {
            if (value == null)
            {
                throw new Exception("Can not insert null values to the cache!");
            }
            if (absoluteExpireTime != null)
            {
                _memoryCache.Set(key, value, DateTimeOffset.Now.Add(absoluteExpireTime.Value));
            }
            else if (slidingExpireTime != null)
            {
                _memoryCache.Set(key, value, new CacheItemPolicy { SlidingExpiration = slidingExpireTime.Value });
            }
            else
            {
                _memoryCache.Set(key, value, new CacheItemPolicy { SlidingExpiration = DefaultSlidingExpireTime });
            }
        }

        public void Remove(string key)
        {
            _memoryCache.Remove(key);
        }

        public void Clear()
        {
            _memoryCache.Dispose();
            // The replacement keeps the same name, so callers keep using this wrapper unchanged.
            _memoryCache = new MemoryCache(Name);
        }

        public void Dispose()
        {
            _memoryCache.Dispose();
        }
    }
}
