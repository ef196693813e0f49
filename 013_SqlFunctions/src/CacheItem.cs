/*
 * Pairs a cached value with a timestamp, both starting empty.
 */
namespace SqlFunctions {
    using EvdeFen;
    using EvdeFen.Sql;

    internal sealed class CacheItem {
        public long Timestamp = 0;
        public object Value = null;
    }
}
