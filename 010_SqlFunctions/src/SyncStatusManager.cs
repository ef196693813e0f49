/*
 * Keeps the replication status table, EVDEFEN_SYNC_STATUS, in the connection's cache catalog and
 * schema. EVDEFEN_SYNC_STATUS_BACKUP is where an older layout gets moved. Discover reads a table's
 * columns and asks each template handler in turn whether it matches. RecordStatus looks for a
 * status row in the backup table and writes it into the current table through Update, which
 * creates the current table when it is missing. If the current table has an older layout, it is
 * first renamed to the backup name, replacing any earlier backup, so its rows can be carried over.
 */
using System;

namespace SqlFunctions
{
    internal class SyncStatusManager
    {

        public SyncStatusManager(DataConnection sd, EvdeFen.Sql.IDataAccess da, ReplicationOptions rs)
        {
            connection = sd;
            facade = rs;
            this.da = da;
            string database = connection.GetCacheCatalog();
            string schema = connection.GetCacheSchema();
            _table = new EvdeFen.Sql.SqlTable(database, schema, TABLE_NAME);
            _tableBak = new EvdeFen.Sql.SqlTable(database, schema, TABLE_NAME_BAK);
        }

        /// <summary>
        /// Has three cases, decided by what Discover finds under the current name. Missing: a row
        /// found in the backup is written into a newly created current table. Latest layout: a row
        /// found in the backup is updated or inserted there. Older layout: the backup is dropped,
        /// the current table is renamed to the backup name, and its row is copied into a new
        /// current table. Returns 1 when a row was written and 0 otherwise.
        /// </summary>
        public int RecordStatus(EvdeFen.Sql.SqlReplicateStatement query, string source, string destination)
        {
            int recordsAffected = 0;
            StatusRow record;

            StatusTableHandler newTable = Discover(_table);
            if (newTable == null)
            {
                StatusTableHandler oldTable = Discover(_tableBak);
                if (oldTable != null)
                {
                    try
                    {
                        record = oldTable.FindStatus(query, source, destination);
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("Unable to query the status table.", ex);
                    }
                    if (record != null)
                    {
                        try
                        {
                            // newTable is null in this branch, so Update creates the current table
                            // before inserting.
                            recordsAffected = Update(newTable, record, query, source, destination);
                        }
                        catch (Exception ex)
                        {
                            throw new Exception("Unable to update the '" + TABLE_NAME + "' table.", ex);
                        }
                    }
                }
            }
            else if (newTable.IsLatestVersion())
            {
                StatusTableHandler oldTable = Discover(_tableBak);
                if (oldTable != null)
                {
                    try
                    {
                        record = oldTable.FindStatus(query, source, destination);
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("Unable to query the status table.", ex);
                    }
                    if (record != null)
                    {
                        try
                        {
                            recordsAffected = Update(newTable, record, query, source, destination);
                        }
                        catch (Exception ex)
                        {
                            throw new Exception("Unable to update the '" + TABLE_NAME + "' table.", ex);
                        }
                    }
                }
            }
            else
            {
                StatusTableHandler oldTable = Discover(_tableBak);
                if (oldTable != null)
                {
                    // Any existing backup is dropped first, so the rename below has a free target
                    // name.
                    oldTable.DropStatusTable();
                    oldTable = null;
                }

                try
                {
                    oldTable = BackupTable(newTable);
                    // Cleared so that Update below creates a new current table instead of writing
                    // to the renamed one.
                    newTable = null;
                }
                catch (Exception ex)
                {
                    throw new Exception("Failed to backup the old status row.", ex);
                }

                try
                {
                    record = oldTable.FindStatus(query, source, destination);
                }
                catch (Exception ex)
                {
                    throw new Exception("Unable to query the status table.", ex);
                }
                if (record != null)
                {
                    try
                    {
                        recordsAffected = Update(newTable, record, query, source, destination);
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("Unable to update the '" + TABLE_NAME + "' table.", ex);
                    }
                }
            }

            return recordsAffected;
        }

        /// <summary>
        /// Returns true only when the current table exists and matches an older layout; a missing
        /// table does not count as needing an upgrade.
        /// </summary>
        public bool NeedsUpgrade()
        {
            StatusTableHandler t = Discover(_table);
            bool ret = (t != null && !t.IsLatestVersion());
            return ret;
        }

        private static String TABLE_NAME = "EVDEFEN_SYNC_STATUS";
        private static String TABLE_NAME_BAK = "EVDEFEN_SYNC_STATUS_BACKUP";
        private DataConnection connection;
        private EvdeFen.Sql.IDataAccess da;
        private EvdeFen.Sql.SqlTable _table;
        private EvdeFen.Sql.SqlTable _tableBak;
        private ReplicationOptions facade;
        /// <summary>
        /// Order matters here: Discover takes the first handler whose columns match, and
        /// GetLatestHandler treats the first entry as the latest layout.
        /// </summary>
        private static StatusTableHandler[] Handlers = new StatusTableHandler[] { new ReplicateStatusTable2(), new QueryStatusTable(), new TableStatusTable(), new StatusTableV4Handler() };

        internal static StatusTableHandler GetLatestHandler()
        {
            StatusTableHandler ret = Handlers[0];
            return ret;
        }

        /// <summary>
        /// Returns null when reading the columns throws, which is how a missing table shows up, or
        /// when no handler matches. Otherwise, it returns the first matching template's handler
        /// bound to this table.
        /// </summary>
        private StatusTableHandler Discover(EvdeFen.Sql.SqlTable table)
        {

            EvdeFen.Sql.ColumnInfo[] columns;
            try
            {
                columns = da.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
            }
            catch (Exception)
            {
                return null;
            }
            foreach (StatusTableHandler t_ in Handlers)
            {
                if (t_.MatchesColumns(columns))
                {
                    return t_.CreateHandler(connection, da, table, facade);
                }
            }
            return null;
        }

        private int Update(StatusTableHandler statusTable, StatusRow statusRow, EvdeFen.Sql.SqlReplicateStatement query, String source, String destination)
        {
            // With no table yet, the latest handler is bound to the current name, the table is
            // created and the row is inserted.
            if (statusTable == null)
            {
                statusTable = GetLatestHandler().CreateHandler(connection, da, _table, facade);
                statusTable.CreateStatusTable();
                statusTable.InsertStatus(statusRow);
            }
            else if (statusTable.IsLatestVersion())
            {
                // If a row for the same query already exists it is updated; otherwise the row is
                // inserted.
                StatusRow oldrow = statusTable.FindStatus(query, source, destination);
                if (oldrow != null)
                {
                    statusTable.UpdateStatus(statusRow);
                }
                else
                {
                    statusTable.InsertStatus(statusRow);
                }
            }
            else
            {
                throw new Exception("Internal error: The '" + TABLE_NAME + "' table is not the latest version.");
            }

            // Returns 1 whenever no exception was thrown; failures surface as exceptions instead.
            return 1;
        }

        /// <summary>
        /// Requires a current table that exists and has an older layout. It renames that table to
        /// the backup name and returns a handler of the same layout bound to the backup table.
        /// </summary>
        private StatusTableHandler BackupTable(StatusTableHandler newTable)
        {
            if (newTable == null)
            {
                throw new Exception("Internal error: The '" + TABLE_NAME + "' table does not exist.");
            }
            if (newTable.IsLatestVersion())
            {
                throw new Exception("Internal error: The '" + TABLE_NAME + "' table is already the latest version.");
            }
            TableHelper.RenameTable(da, _table, _tableBak);
            StatusTableHandler ret = newTable.CreateHandler(connection, da, _tableBak, facade);
            return ret;
        }
    }
}
