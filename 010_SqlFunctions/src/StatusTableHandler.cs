/*
 * Defines the common shape of the status-table handlers. A handler recognises a table layout by
 * its columns, produces a copy bound to a connection and table, and reads, inserts and updates
 * status rows. Template instances are asked MatchesColumns, then CreateHandler, to get a working
 * handler. The virtual operations default to doing nothing or returning null, and static helpers
 * compare column sets, join column names and fetch at most one row.
 */
using System;

namespace SqlFunctions
{
    internal abstract class StatusTableHandler
    {

        public abstract Boolean IsLatestVersion();

        public abstract Boolean MatchesColumns(EvdeFen.Sql.ColumnInfo[] p);

        /// <summary>
        /// Returns a handler bound to the given connection, data access, table and options; the
        /// instance it is called on serves only as a template.
        /// </summary>
        public abstract StatusTableHandler CreateHandler(DataConnection sd, EvdeFen.Sql.IDataAccess da, EvdeFen.Sql.SqlTable table, ReplicationOptions rs);

        public abstract Object GetFieldValue(String s, StatusRow r);

        public virtual void CreateStatusTable()
        {
        }

        public virtual void DropStatusTable()
        {
        }

        /// <summary>
        /// The default finds nothing; handlers that can read their table override it.
        /// </summary>
        public virtual StatusRow FindStatus(EvdeFen.Sql.SqlReplicateStatement a, String b, String c)
        {
            StatusRow ret = null;
            return ret;
        }

        public virtual void InsertStatus(StatusRow v)
        {
        }

        public virtual void UpdateStatus(StatusRow v)
        {
        }

        /// <summary>
        /// Returns true when both arrays have the same length and every name in columns appears
        /// among the expected names, so column order does not matter. With equal lengths, duplicate
        /// names in columns still pass.
        /// </summary>
        protected static internal bool SameColumns(EvdeFen.Sql.ColumnInfo[] expected, EvdeFen.Sql.ColumnInfo[] columns)
        {
            if (expected.Length != columns.Length)
                return false;
            ColumnInfoCollection exp = new ColumnInfoCollection(expected);
            for (int i = 0; i < expected.Length; i++)
            {
                if (!exp.ContainsName(columns[i].GetColumnName()))
                    return false;
            }
            return true;
        }

        protected internal static string JoinColumnNames(EvdeFen.Sql.ColumnInfo[] cols)
        {
            // Produces a list such as "A, B, C" for a SELECT clause; names are joined exactly as
            // given, with no quoting.
            SqlTextBuilder sb = new SqlTextBuilder();
            foreach (EvdeFen.Sql.ColumnInfo col in cols)
            {
                if (sb.U() > 0)
                    sb.Ym(", ");
                sb.Ym(col.GetColumnName());
            }
            return sb.ToString();
        }

        protected static internal Object[] QuerySingleRow(EvdeFen.Sql.IDataAccess da, String sql, EvdeFen.Sql.QueryParameterCollection parameters)
        {

            EvdeFen.Sql.IDataStatement stmt_ = null;
            EvdeFen.Sql.IResultSet rs_ = null;
            try
            {
                stmt_ = da.CreateStatement(new EvdeFen.Sql.SQLQuery(EvdeFen.Sql.SqlParser.Parse(sql), 1));
                rs_ = da.ExecuteQuery(stmt_, parameters, 0);
                if (rs_.Next())
                {
                    // Holds one value per column of the result metadata, read by zero-based
                    // position.
                    Object[] ret = new Object[rs_.GetMetadata().Length];
                    for (int i = 0; i < ret.Length; i++)
                    {
                        ret[i] = rs_.GetValue(i);
                    }
                    // A second row is an error, so a returned array is always the only match.
                    if (rs_.Next())
                    {
                        throw new Exception("More than one record retrieved from Server.");
                    }
                    return ret;
                }
                // When no row is found, the method returns null rather than an empty array.
                return null;
            }
            finally
            {
                // The result set is closed before the statement. Exceptions from either close are
                // ignored, so they cannot replace the returned value or an exception already in
                // flight.
                if (rs_ != null)
                {
                    try
                    {
                        rs_.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
                if (stmt_ != null)
                {
                    try
                    {
                        stmt_.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
    }
}
