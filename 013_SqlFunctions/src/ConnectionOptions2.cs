/*
 * Holds four cache switches: read, write and delete default to on, update to off.
 */
#pragma warning disable 109
namespace SqlFunctions {
    internal sealed class ConnectionOptions2
    {
        public bool CacheOnRead = true;
        public bool CacheOnWrite = true;
        public bool CacheOnDelete = true;
        public bool CacheOnUpdate = false;
    }
}
