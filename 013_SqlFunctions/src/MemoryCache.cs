/*
 * Holds the in-memory cache connection set by CacheManager2, along with an entry map; RemoveEntry
 * ignores empty names and does nothing while the map is null.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
    internal class MemoryCache {
        private DataAccessBase3 connection;
        public void SetConnection(DataAccessBase3 conn) {
            this.connection = conn;
        }
        public DataAccessBase3 GetConnection() {
            return connection;
        }
        public void RemoveEntry(string tableName) {
            if (!Utilities.IsNullOrEmpty(tableName)) {
                if (entries != null) {
                    entries.Remove(tableName);
                }
            }
        }
        private PropertyMap entries;
    }
}
