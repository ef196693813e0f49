/*
 * Wraps a cache connection tied to a database file and deletes the file when it has not been
 * accessed for more than 30 minutes; GetConnection repeats this check on every call.
 */
using System;
using System.IO;
using EvdeFen.Sql;

namespace SqlFunctions {
    internal class FileCache {
        private DataAccessBase3 connection;
        private string path;
        public FileCache(string path) {
            this.path = path;
        }
        /// <summary>
        /// For example, a file last accessed 45 minutes ago is deleted, with the connection
        /// disconnected before deletion and reconnected after. An existing file then gets its
        /// access time reset to now, which restarts the 30-minute window.
        /// </summary>
        public void RefreshFile(DataAccessBase3 conn, string dbFile) {
            FileInfo file = new FileInfo(dbFile);
            if (file.Exists && DateTime.Now.Subtract(file.LastAccessTime).TotalMinutes > 30) {
                if (conn != null) {
                    conn.Disconnect();
                }
                try {
                    file.Delete();
                } catch (Exception x) {
                    throw ErrorFactory.O("CacheException", "The metadata used for additional design-time integration could not be loaded.", new object[] { x.Message });
                }
                if (conn != null) {
                    conn.Connect();
                }
            }

            file = new FileInfo(dbFile);
            if (file.Exists) {
                file.LastAccessTime = DateTime.Now;
            }
        }

        public void SetConnection(DataAccessBase3 conn) {
            this.connection = conn;
        }
        public DataAccessBase3 GetConnection() {
            this.RefreshFile(connection, path);
            return connection;
        }
    }
}
