/*
 * Handles the status-table layout with five columns: TableName, LastModTime, LastRunTime, Status
 * and Info. The template in SyncStatusManager's handler list recognises this layout through
 * MatchesColumns, and CreateHandler returns an instance bound to a connection, data access object
 * and table. FindStatus reads the row keyed by the statement's table name. GetFieldValue maps
 * logical field names onto that row's values, or onto keys and hashes computed from the connection
 * and statement.
 */
using System;

namespace SqlFunctions
{
    internal sealed class StatusTableV4Handler : StatusTableHandler
    {
        private DataConnection connection;
        private EvdeFen.Sql.IDataAccess dataAccess;
        private EvdeFen.Sql.SqlTable table;
        private ReplicationOptions options;

        public override Boolean IsLatestVersion()
        {
            // GetLatestHandler returns the first entry of SyncStatusManager's handler list, a
            // ReplicateStatusTable2. Because this class is sealed, that entry is never an instance
            // of it, so with the list as written this returns false and a table of this layout
            // counts as needing an upgrade.
            return SyncStatusManager.GetLatestHandler() is StatusTableV4Handler;
        }

        public override Boolean MatchesColumns(EvdeFen.Sql.ColumnInfo[] a)
        {
            return SameColumns(StatusColumns, a);
        }

        /// <summary>
        /// The template's own fields stay unset, so only the returned instance can be used for
        /// DropStatusTable and FindStatus.
        /// </summary>
        public override StatusTableHandler CreateHandler(DataConnection a, EvdeFen.Sql.IDataAccess c, EvdeFen.Sql.SqlTable f, ReplicationOptions g)
        {
            StatusTableV4Handler ret = new StatusTableV4Handler();
            ret.connection = a;
            ret.dataAccess = c;
            ret.table = f;
            ret.options = g;
            return ret;
        }

        public override void DropStatusTable()
        {
            TableHelper.DropTable(dataAccess, table, false);
        }

        public override StatusRow FindStatus(EvdeFen.Sql.SqlReplicateStatement a, String b, String c)
        {
            // Only the statement's table name selects the row; this layout ignores the source and
            // destination arguments.
            string sql_ = String.Format("SELECT {0} FROM {1} WHERE TableName = @p1", JoinColumnNames(StatusColumns), table.GetFullName());
            EvdeFen.Sql.QueryParameterCollection parms = new EvdeFen.Sql.QueryParameterCollection();
            // The table name is bound as parameter @p1 rather than spliced into the SQL text.
            parms.Add(new EvdeFen.Sql.QueryParameter("@p1", 16, a.GetTable().GetName()));
            Object[] record_ = QuerySingleRow(dataAccess, sql_, parms);
            if (record_ != null)
            {
                // The row keeps links to this handler and to the statement, so GetFieldValue can
                // later compute keys from them.
                StatusRow ret = new StatusRow(StatusColumns, record_);
                ret.SetOwner(this);
                ret.SetStatement(a);
                return ret;
            }
            return null;
        }

        /// <summary>
        /// Fields this layout lacks are derived. _id hashes the statement key together with the
        /// source and destination connection keys. ReplicateId, Source and Destination are those
        /// keys on their own, and Query is a hash of the statement text. Stored fields are read by
        /// position, and an unrecognised name throws.
        /// </summary>
        public override Object GetFieldValue(String a, StatusRow c)
        {
            if (a.Equals("_id"))
            {
                string source = ReplicateStatusTable.BuildConnectionKeyProperties((IDataSession)connection);
                string destination = ReplicateStatusTable.GetConnectionKey(connection);
                return ReplicateStatusTable.HashKey(ReplicateStatusTable.ComputeKeyFromStatement(c.GetStatement()), source, destination);
            }
            else if (a.Equals("ReplicateId"))
            {
                return ReplicateStatusTable.ComputeKeyFromStatement(c.GetStatement());
            }
            else if (a.Equals("Source"))
            {
                return ReplicateStatusTable.BuildConnectionKeyProperties((IDataSession)connection);
            }
            else if (a.Equals("Destination"))
            {
                return ReplicateStatusTable.GetConnectionKey(connection);
            }
            else if (a.Equals("Query"))
            {
                return BuildQueryHash((EvdeFen.Sql.SqlReplicateStatement)c.GetStatement());
            }
            else if (a.Equals("LastModTime"))
            {
                // Index 1 is LastModTime because index 0 holds TableName in StatusColumns; Status
                // and Info follow at 3 and 4.
                return c.Values[1];
            }
            else if (a.Equals("LastRunTime"))
            {
                return c.Values[2];
            }
            else if (a.Equals("Status"))
            {
                return c.Values[3];
            }
            else if (a.Equals("Info"))
            {
                return c.Values[4];
            }
            else if (a.Equals("AffectedRows"))
            {
                // This layout has no column for affected rows, so the count is recovered from the
                // Info text.
                return ParseAffectedRows((string)c.Values[4]);
            }
            else if (a.Equals("Other"))
            {
                return null;
            }

            throw new Exception("Unknown status table field.");
        }

        /// <summary>
        /// Returns 0 when info is null or lacks the "Records affected: " marker. Otherwise, the
        /// text from just past the marker, 18 characters after its start, goes through
        /// StringUtil2.d and then StringUtil.sv, with 0 as the fallback.
        /// </summary>
        private static int ParseAffectedRows(string info)
        {
            int integer = 0;
            if (info != null)
            {
                string find = "Records affected: ";
                int pos = info.IndexOf(find);
                if (pos > -1)
                {
                    string str_vals = StringUtil2.d(info, pos + find.Length);
                    integer = StringUtil.sv(str_vals, 0);
                }
            }
            return integer;
        }

        private static string BuildQueryHash(EvdeFen.Sql.SqlReplicateStatement statement)
        {
            EvdeFen.Sql.SqlReplicateStatement noOpts = (EvdeFen.Sql.SqlReplicateStatement)statement.Clone();
            // Options are emptied on the clone before the text is built, so statements that differ
            // only in cache options hash alike.
            noOpts.SetOptions(new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlCacheOption>());
            return ReplicateStatusTable.HashLongQuery(ReplicateStatusTable.BuildQueryText(noOpts));
        }

        /// <summary>
        /// Column order here fixes both the indexes GetFieldValue reads and the SELECT list
        /// FindStatus builds. MatchesColumns compares only the names and the count.
        /// </summary>
        private static EvdeFen.Sql.ColumnInfo[] StatusColumns = new EvdeFen.Sql.ColumnInfo[] {
   new EvdeFen.Sql.ColumnInfo(1, "", "", "", "", "TableName", null, 16, 250, -1, -1, false, false, false, true, true, false, false, null, null, null),
   new EvdeFen.Sql.ColumnInfo(2, "", "", "", "", "LastModTime", null, 6, 20, -1, -1, false, false, false, true, true, false, false, null, null, null),
   new EvdeFen.Sql.ColumnInfo(3, "", "", "", "", "LastRunTime", null, 6, 20, -1, -1, false, false, false, true, true, false, false, null, null, null),
   new EvdeFen.Sql.ColumnInfo(4, "", "", "", "", "Status", null, 16, 1, -1, -1, false, false, false, true, true, false, false, null, null, null),
   new EvdeFen.Sql.ColumnInfo(5, "", "", "", "", "Info", null, 16, 4000, -1, -1, false, false, false, true, true, false, false, null, null, null)
  };
    }
}
