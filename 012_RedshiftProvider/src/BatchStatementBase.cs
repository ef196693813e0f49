/*
 * Builds the SQL text for a batch statement once, at construction, and keeps the row data that
 * goes with it. The text comes from the statement's target table and from the abstract BuildQuery
 * that each subclass supplies. The base class gets null command text and is then given the built
 * text. For the connection-state options, fetching defers to the base class; every other option
 * sends the stored text and rows through a BulkInsertRequest.
 */
using System;
using EvdeFen.Sql;

namespace RedshiftProvider
{
    internal abstract class BatchStatementBase : StoredProcResultSet
    {
        /// <summary>
        /// Row data for the batch; RowCount reports on it, and it is passed unchanged to every
        /// BulkInsertRequest.
        /// </summary>
        private ObjectList2<ObjectList2<Object>> rows = null;

        protected internal BatchStatementBase(SqlStatement stmt, ObjectList2<ObjectList2<Object>> rs, SqlCollection<SqlColumn> sqlCol, RedshiftConnection2 connection) : base(connection, null)
        {
            rows = rs;
            SetCommandText(this.BuildStatementText(rs, stmt, sqlCol, connection));
        }

        private string BuildStatementText(ObjectList2<ObjectList2<Object>> list, SqlStatement sqlStmt, SqlCollection<SqlColumn> sqlCol, RedshiftConnection2 connection)
        {
            SqlTable table = sqlStmt.GetTable();
            SqlTextBuilder tableName = new SqlTextBuilder();
            // The quoted schema and its dot are written only when StringHelper.Ro rejects the
            // schema string, so the name becomes either "s"."t" or just "t".
            if (!StringHelper.Ro(table.GetSchema()))
            {
                tableName.IT('"').IT(table.GetSchema()).IT('"');
                tableName.IT('.');
            }
            tableName.IT('"').IT(table.GetName()).IT('"');

            // BuildQuery receives the table name already quoted and qualified, so subclasses must
            // not quote it again.
            string SQL = this.BuildQuery(list, tableName.ToString(), sqlCol, connection).ToString();
            return SQL;
        }

        protected internal override IChainCursor CreateFetchOperation(DataReaderOptions type, bool firstFlag, bool secondFlag)
        {
            IChainCursor cursor;
            // Only these four options use the base cursor; any other option, including ones added
            // later, starts a bulk insert.
            switch (type)
            {
                case DataReaderOptions.ROW_COUNT_MD:
                case DataReaderOptions.INIT:
                case DataReaderOptions.STOPPED:
                case DataReaderOptions.NOT_CONNECTED:
                    cursor = base.CreateFetchOperation(type, firstFlag, secondFlag);
                    break;
                default:
                    cursor = ProtocolRunner.Start(new BulkInsertRequest(firstFlag, secondFlag, GetCommandText(), rows, ((ResultSetBase)this).GetConnection(), this));
                    break;
            }
            return cursor;
        }

        protected internal override void OnRun()
        {
        }

        public virtual int RowCount()
        {
            return rows.j();
        }

        public abstract int GetRowCount(int i);

        /// <summary>
        /// Subclasses turn the row lists and columns into the full statement text for the given
        /// qualified table name.
        /// </summary>
        protected internal abstract SqlTextBuilder BuildQuery(ObjectList2<ObjectList2<Object>> list, string tableName, SqlCollection<SqlColumn> sqCol, RedshiftConnection2 connection);

    }
}
