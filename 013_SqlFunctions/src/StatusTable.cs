/*
 * Locates the status table and its backup in the connection's cache catalog and schema, works out
 * which known layout each uses, and moves one statement's status row into the newest layout.
 * OpenTable identifies a layout by trying the format prototypes in Formats order. UpgradeStatus
 * reads the row through the old layout and writes it through the newest one with WriteStatus. When
 * the status table itself is in an older layout, it is first renamed to the backup name so a fresh
 * newest-layout table can be created.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions {
    internal class StatusTable {
        private static string StatusTableName = "EVDEFEN_SYNC_STATUS";

        private static string BackupTableName = "EVDEFEN_SYNC_STATUS_BACKUP";

        /// <summary>
        /// OpenTable tries these prototypes in order, and Formats[0] is treated as the newest
        /// layout by GetLatestFormat and by each IsOwnType check.
        /// </summary>
        private static StatusTableFormat[] Formats = new StatusTableFormat[] {
            new ReplicateStatusTable(), new QueryStatusTable(), new LegacyStatusTable()
        };

        private ConnectionBase connection;

        private IDataAccess dataAccess;

        private SqlTable statusTable;

        private SqlTable backupTable;

        private CacheSettings settings;

        public StatusTable(ConnectionBase connection, IDataAccess dataAccess, CacheSettings settings) {
            this.connection = connection;
            this.settings = settings;
            this.dataAccess = dataAccess;
            string catalog = this.connection.GetCacheCatalog();
            string schema = this.connection.GetCacheSchema();
            this.statusTable = new SqlTable(catalog, schema, StatusTableName);
            this.backupTable = new SqlTable(catalog, schema, BackupTableName);
        }

        public int UpgradeStatus(SqlReplicateStatement statement, string source, string destination) {
            int result = 0;
            ReplicateRow row;
            StatusTableFormat backup;
            // Null means the status table is absent, unreadable, or in no known layout.
            StatusTableFormat current = OpenTable(this.statusTable);

            if (current == null) {
                // Without a usable status table, the row can only come from a backup. WriteStatus
                // with a null target creates the newest-layout table first.
                backup = OpenTable(backupTable);
                if (backup != null) {
                    try {
                        row = backup.SelectStatus(statement, source, destination);
                    } catch (Exception ex) {
                        throw new Exception("Fails to query from status table.", ex);
                    }
                    if (row != null) {
                        try {
                            result = WriteStatus(current, row, statement, source, destination);
                        } catch (Exception ex) {
                            throw new Exception("Fails to write status in 'EVDEFEN_SYNC_STATUS' table.", ex);
                        }
                    }
                }
            } else if (current.IsOwnType()) {
                // The status table is already current, so the statement's row is migrated from a
                // leftover backup if one holds it, by update or insert.
                backup = OpenTable(backupTable);
                if (backup != null) {
                    try {
                        row = backup.SelectStatus(statement, source, destination);
                    } catch (Exception ex) {
                        throw new Exception("Fails to query from status table.", ex);
                    }
                    if (row != null) {
                        try {
                            result = WriteStatus(current, row, statement, source, destination);
                        } catch (Exception ex) {
                            throw new Exception("Fails to upgrade status record.", ex);
                        }
                    }
                }
            } else {
                backup = OpenTable(backupTable);
                if (backup != null) {
                    // An older backup is dropped before the rename so the backup name is free for
                    // the current table.
                    backup.Reset();
                    backup = null;
                }
                try {
                    backup = this.BackupCurrentTable(current);
                    // Cleared so WriteStatus creates a new newest-layout status table under the
                    // original name.
                    current = null;
                } catch (Exception ex) {
                    throw new Exception("Fails to backup the old status row.", ex);
                }
                try {
                    row = backup.SelectStatus(statement, source, destination);
                } catch (Exception ex) {
                    throw new Exception("Fails to query from status table.", ex);
                }
                if (row != null) {
                    try {
                        result = WriteStatus(current, row, statement, source, destination);
                    } catch (Exception ex) {
                        throw new Exception("Fails to upgrade status record.", ex);
                    }
                }
            }
            // 1 when a row was written, 0 when no row was found to migrate.
            return result;
        }

        public bool NeedsUpgrade() {
            StatusTableFormat current = OpenTable(this.statusTable);
            bool result = current != null && !current.IsOwnType();
            return result;
        }

        internal static StatusTableFormat GetLatestFormat() {
            StatusTableFormat format = Formats[0];
            return format;
        }

        private StatusTableFormat OpenTable(SqlTable table) {
            ColumnInfo[] columns;
            try {
                // Any failure while reading columns is treated like a missing table.
                columns = dataAccess.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
            } catch (Exception) {
                return null;
            }

            foreach(StatusTableFormat item in Formats) {
                if(item.MatchesColumns(columns)) {
                    // Returns a bound instance of the first prototype whose column names match; no
                    // match gives null.
                    return item.Create(connection, dataAccess, table, settings);
                }
            }
            return null;
        }

        private int WriteStatus(StatusTableFormat target, ReplicateRow row, SqlReplicateStatement statement, string source, string destination) {
            int result;
            // A null target creates the newest-layout status table and inserts the row. A
            // newest-layout target is updated when it already holds the statement's row and
            // inserted into otherwise. Any other target throws.
            if (target == null) {
                target = GetLatestFormat().Create(connection, dataAccess, this.statusTable, settings);
                target.CreateTable();
                target.InsertRow(row);
            } else {
                if (target.IsOwnType()) {
                    if (target.SelectStatus(statement, source, destination) != null) {
                        target.UpdateRow(row);
                    } else {
                        target.InsertRow(row);
                    }
                } else {
                    throw new Exception("Internal error, the 'EVDEFEN_SYNC_STATUS' table is not the latest version table.");
                }
            }
            result = 1;
            return result;
        }

        private StatusTableFormat BackupCurrentTable(StatusTableFormat current) {
            StatusTableFormat backup;
            if (current == null) {
                throw new Exception("Internal error, the 'EVDEFEN_SYNC_STATUS' table is not existed.");
            }
            if (current.IsOwnType()) {
                throw new Exception("Internal error, the 'EVDEFEN_SYNC_STATUS' table is the latest version table.");
            }
            // The returned object keeps the old layout but is bound to the backup name, so the old
            // rows stay readable after the rename.
            TableHelper.RenameTable(dataAccess, this.statusTable, backupTable);
            backup = current.Create(connection, dataAccess, backupTable, settings);
            return backup;
        }
    }
}
