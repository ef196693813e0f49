/*
 * Reads the rows of a joined table page by page from a query that a data source runs, not this
 * process. OpenPage picks the statement: a select built for a nested join, or else the table's own
 * query. Select and union statements run through the session, and anything else becomes a query on
 * the data access. FetchRow copies each result row into literal values, gated by hasRows, which
 * RestartPage and a successful CountRemainingRows turn on. When the executor reports a join on the
 * table, only metadata is fetched and an empty result set comes back.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal class PushdownResultReader
    : JoinPager<IResultSet>
    {
        private IDataAccess dataAccess;
        private IDataSession session;
        /// <summary>
        /// Set for LEFT_SEMI joins. It is passed to BuildSelect, and it makes pushed queries run on
        /// the session's own data access.
        /// </summary>
        private bool isSemiJoin;
		/// <summary>
		/// Starts false, so FetchRow gives nothing until RestartPage or CountRemainingRows sets it.
		/// FetchRow clears it at the end of the rows, and after that Next is not called again.
		/// </summary>
		private bool hasRows = false;

        internal PushdownResultReader(
            IDataAccess dataAccess,
            IDataSession session,
            SqlTable table,
            JoinType joinType
        ) : base(table, joinType)
        {
            this.dataAccess = dataAccess;
            this.session = session;
            this.isSemiJoin = (joinType == JoinType.LEFT_SEMI);
        }

        protected override ColumnInfo[] GetColumns(IResultSet resultSet, IQueryExecutor executor) {
            ColumnInfo[] columns = resultSet.GetMetadata();
			return columns;
        }

        protected override void ReleasePage(IResultSet resultSet) {
            if (resultSet != null) {
                resultSet.Close();
            }
        }

        protected override IResultSet OpenPage(
            IQueryExecutor executor,
            SqlTable table,
            ColumnInfo[] columns,
            int pageSize
        ) {
            // Trace text is built only when tracing is on; otherwise TraceEnter gets an empty
            // message.
            String message = ExecModel.TraceEnabled ?
                "Executing query pushed into " + dataAccess : "";
            SqlQueryStatement statement;
            // A nested join gets a freshly built select (true as the third argument) on the
            // session's connection. Otherwise the table's own query is used, which may be null.
            if (table.GetNestedJoin() != null) {
                var parser = executor.BuildSelect(this.isSemiJoin, table, true, session.GetConnection());
                statement = parser.GetSelect();
                if (ExecModel.TraceEnabled) {
                    message = "*** Executing nested join ***";
                }
            }
            else {
                statement = table.GetQuery();
                if (statement != null && ExecModel.TraceEnabled) {
                    message = "*** Executing sub-query ***";
                }
            }
			IResultSet result = null;
			Exception error = null;
			try
			{
				ExecModel.TraceEnter(message);
				// Only SqlSelectStatement and SqlSelectUnionStatement run directly; a null or any
				// other statement type goes to ExecutePushedQuery.
				result =
					statement != null
					&& (statement is SqlSelectStatement || statement is SqlSelectUnionStatement) ?
					ExecuteStatement(statement, pageSize, executor) :
					ExecutePushedQuery(table, executor, pageSize);
			}
			catch (Exception ex)
			{
				// The failure is kept so TraceExit in the finally block can report it, then it is
				// rethrown.
				error = ex;
				throw;
			}
			finally
			{
				ExecModel.TraceExit(error, result);
			}
			IResultSet pageResult = result;
            return pageResult;
        }

        private IResultSet ExecutePushedQuery(
            SqlTable table,
            IQueryExecutor executor,
            int pageSize
        ) {
            IDataConnection connection = session.GetConnection();
            // False as the third argument, unlike the nested-join select built in OpenPage.
            var parser = executor.BuildSelect(this.isSemiJoin, table, false, connection);
            if (ExecModel.TraceEnabled) {
                Console.Out.WriteLine(
                    "*** Pushed query *** " + parser.GetStatement()
                );
            }
            // In this case a metadata request replaces the query. Columns are read from the data
            // access by the table's catalog, schema and name, then wrapped in a result set with no
            // rows.
            if (executor.HasJoin(table)) {
                var metadata = dataAccess.GetColumns(
                    table.GetCatalog(),
                    table.GetSchema(),
                    table.GetName()
                );
                if (ExecModel.TraceEnabled) {
                    Console.Out.WriteLine(
                        "*** Pushed query suppressed because empty resultset "
                        + "is expected. Metadata request only *** "
                    );
                }
                return CreateMetadataResultSet(
                    InfoUtilities.ConvertToMetaInfos(metadata)
                );
            }
            SQLQuery query = new SQLQuery(parser, 1, null, null);
            // Semi joins run on the session's data access, and other joins on the data access
            // given to this reader.
            var access = this.isSemiJoin ? session.GetDataAccess() : dataAccess;
            var parameters = executor.GetParameters(table);
            // The session's source is set to the parser's original text before the query runs.
            session.SetSource(parser.GetOriginal());

            var result = access.ExecuteQuery(query, parameters, pageSize);
            return result;
        }

        private IResultSet CreateMetadataResultSet(ColumnInfo[] columns) {
            IResultSet result = new MetadataResultSet(columns);
            return result;
        }

        protected IResultSet ExecuteStatement(
            SqlQueryStatement statement,
            int pageSize,
            IQueryExecutor executor
        ) {
            // Each parameter expression in the statement becomes a QueryParameter with the same
            // name, type and value, in list order.
            var parameters = new QueryParameterCollection();
            foreach (SqlValueExpression expression in statement.GetParameterList()) {
                QueryParameter parameter = new QueryParameter(
                    expression.GetParameterName(),
                    expression.GetParameterDataType(),
                    expression.GetParameterValue()
                );
                parameters.Add(parameter);
            }
            IResultSet result = session.ExecuteStatement(
                statement,
                parameters,
                pageSize,
                executor.GetValueCache(),
                null
            );
            return result;
        }

        /// <summary>
        /// Moves back before the first row and turns fetching back on, so the same page can be read
        /// again.
        /// </summary>
        protected override void RestartPage(IResultSet resultSet) {
            resultSet.Absolute(ResultSetReader.BeforeFirstRow);
            hasRows = true;
        }

        protected override IRowCollection FetchRow(
            IResultSet resultSet,
            IRowCollection row
        ) {
            // A null result set, a cleared flag or the end of the data all return null and leave
            // the flag false.
            if (resultSet == null || !hasRows || !resultSet.Next()) {
                hasRows = false;
                return null;
            }
            ColumnInfo[] columns = resultSet.GetMetadata();
            // Adds one literal per column, in metadata order, typed from the column's data type.
            for (var i = 0; i < columns.Length; i++) {
                row.AddItem(new LiteralValue(
                    resultSet.GetValue(i),
                    columns[i].GetDataType()
                ));
            }
            return row;
        }

        /// <summary>
        /// Moving to index -1 puts the position before the first row of the current page. If that
        /// fails, -1 is returned instead of a count.
        /// </summary>
        protected override int CountPageRows(IResultSet resultSet) {
            if (((IPageResult) resultSet).SetIndexWithinPage(-1)) {
                return ((IPageResult) resultSet).GetRowsInPage();
            }
            return -1;
        }

        /// <summary>
        /// Moves to the next page and puts the position before its first row. On success, fetching
        /// is turned back on and the row count of that page is returned; otherwise the result is
        /// -1.
        /// </summary>
        protected override int CountRemainingRows(IResultSet resultSet) {
            if (((IPageResult) resultSet).NextPage()
                && ((IPageResult) resultSet).SetIndexWithinPage(-1)) {
                hasRows = true;
                return ((IPageResult) resultSet).GetRowsInPage();
            }
            return -1;
        }

        protected override void AttachPageWatcher(
            IResultSet resultSet,
            INextPageWatcher watcher
        ) {
            resultSet.AddNextPageWatcher(watcher);
        }
        /// <summary>
        /// Result set with columns but no rows: every move returns false, every value is null, and
        /// Close and page watchers do nothing.
        /// </summary>
        private sealed class MetadataResultSet : IResultSet {
            private ColumnInfo[] columns;

            public MetadataResultSet(ColumnInfo[] columns) {
                this.columns = columns;
            }

            public bool Previous() {
                bool result = false;
                return result;
            }

            public bool Next() {
                bool result = false;
                return result;
            }

            public bool Absolute(int position) {
                bool result = false;
                return result;
            }

            public void Close() {}

            public ColumnInfo[] GetMetadata() {
                ColumnInfo[] result = this.columns;
                return result;
            }

            public Object GetValue(int index) {
                Object value = null;
                return value;
            }

            public Object GetValue(int index, int option) {
                Object value = null;
                return value;
            }

            public int GetColumnCount() {
                int count = this.columns.Length;
                return count;
            }

            public int GetRowsAffected() {
                int count = 0;
                return count;
            }

            public void AddNextPageWatcher(
                INextPageWatcher watcher
            ) {}
        }
    }
}
