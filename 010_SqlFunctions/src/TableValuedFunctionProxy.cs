using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Security.Permissions;
using SqlFunctions;
using System.Xml.XPath;
using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    /// A ProxyIDataAccess implementation to support CROSS APPLY queries.
    /// </summary>
    internal partial class TableValuedFunctionProxy : ProxyIDataAccess
    {
        /// <summary>
        /// Inspects the parse tree for CROSS APPLY queries and rewrites the parse tree;
        /// otherwise, passes the specified IDataStatement to the parent
        /// DataAccess implementation to ensure normal behavior for regular queries.
        /// </summary>
        /// <remarks>
        /// For a query that declares a CROSS APPLY clause, we rewrite the Parse Tree to
        /// clip out any references to columns defined in the CROSS APPLY clause, so the
        /// modified parse tree contains no references to the CROSS APPLY clause except in the
        /// FROM clause.
        ///
        /// The modified query is executed and its result set is wrapped so that the
        /// table-valued CROSS APPLY columns are produced from the column definitions of the
        /// table-valued functions and the result of the executed query.
        /// </remarks>
        /// <param name="statement">The original, unmodified IDataStatement.</param>
        /// <param name="parameters">The Parameters collection to associate with the modified statement.</param>
        /// <param name="timeout">The execution timeout.</param>
        /// <returns>The results of executing the modified or original query against the underlying database.</returns>
        public override IResultSet ExecuteQuery(IDataStatement statement, QueryParameterCollection parameters, int timeout)
        {
            SqlParser parser = statement.GetQuery().GetQuery();
            if (HasCrossApply(parser))
            {
                // Single-slot out parameter that receives the position of the first cross-apply
                // clause.
                int[] reference = new int[1];
                SQLQuery query = CrossApplyRewriter.RewriteCrossApplyQuery(statement.GetQuery(), reference);
                ColumnBinding[] array = BindColumns(parser, query);
                // The rewritten query runs on a wrapper of the caller's statement, so the caller's
                // statement keeps its query, and result sets that read the query later, such as
                // page providers, keep the rewritten one.
                IResultSet resultSet = base.ExecuteQuery(new QueryStatementWrapper(statement, query), parameters, timeout);
                try
                {
                    ISqlColumnBuilder[] array2 = BuildColumnBuilders(parser, reference[0], resultSet);
                    return new CsvResultSet(resultSet, (DataConnection)(object)connection, BuildValueReaders(array, array2, resultSet), array2);
                }
                catch (Exception ex)
                {
                    // If building the wrapper fails, the inner result set is closed so it does not
                    // leak, and close errors are ignored. Because it uses "throw ex", the original
                    // stack trace is lost.
                    if (resultSet != null)
                    {
                        try
                        {
                            resultSet.Close();
                        }
                        catch (Exception)
                        {
                        }
                    }
                    throw ex;
                }
            }
            return base.ExecuteQuery(statement, parameters, timeout);
        }

        /// <summary>
        /// Analyzes the parse tree for a CROSS APPLY clause which declares a table-valued expression,
        /// rewrites the parse tree to strip out any references to that table-valued function, and then
        /// builds the metadata from the parent DataAccess implementation and the column definitions
        /// of the table-valued functions. If there is no CROSS APPLY clause,
        /// metadata is returned unmodified.
        /// </summary>
        /// <param name="statement">The original, unmodified IDataStatement.</param>
        /// <returns>The prepared result set.</returns>
        public override PreparedResult PrepareQuery(IDataStatement statement)
        {
            SqlParser parser = statement.GetQuery().GetQuery();
            if (HasCrossApply(parser))
            {
                int[] reference = new int[1];
                SQLQuery query = CrossApplyRewriter.RewriteCrossApplyQuery(statement.GetQuery(), reference);
                ColumnBinding[] array = BindColumns(parser, query);
                IDataStatement dataStatement = CreateStatement(query);
                PreparedResult preparedResult = base.PrepareQuery(dataStatement);
                // An empty result set carrying only the prepared columns, so the wrapper can
                // derive metadata without running the query.
                IResultSet innerResultSet = new ResultSetChain((IDataSession)(object)connection, null).WithRowsOf(preparedResult.Columns, null).GetResultSet();
                ISqlColumnBuilder[] array2 = BuildColumnBuilders(parser, reference[0], innerResultSet);
                CsvResultSet wrappedResultSet = new CsvResultSet(innerResultSet, (IDataSession)(object)connection, BuildValueReaders(array, array2, innerResultSet), array2);
                return new PreparedResult(InfoUtilities.ConvertToMetaInfos(wrappedResultSet.GetMetadata()), null);
            }
            return base.PrepareQuery(statement);
        }

        /// <summary>
        /// Maps each selected column to one of three things: a cross-apply column (ordinal -1 plus
        /// its clause), a rewritten-query column matched by alias case-insensitively, or a
        /// pass-through (ordinal -1 with no clause).
        /// </summary>
        private ColumnBinding[] BindColumns(SqlParser parser, SQLQuery rewritten)
        {
            SqlCrossApply table = parser.GetSelect().GetTable().GetCrossApply();
            SqlCollection<SqlColumn> columns = parser.GetSelect().GetColumns();
            SqlCollection<SqlColumn> columns2 = rewritten.GetQuery().GetSelect().GetColumns();
            ColumnBinding[] array = new ColumnBinding[columns.Size()];
            for (int i = 0; i < columns.Size(); i++)
            {
                SqlColumn sqlColumn = columns.Get(i);
                if (sqlColumn is SqlGeneralColumn)
                {
                    SqlCrossApply sqlCrossApply = FindDeclaringCrossApply(sqlColumn, table);
                    if (sqlCrossApply != null)
                    {
                        array[i] = new ColumnBinding(sqlColumn, -1, sqlCrossApply);
                        continue;
                    }
                }
                for (int j = 0; j < columns2.Size(); j++)
                {
                    SqlColumn sqlColumn2 = columns2.Get(j);
                    if (StringUtil.EqualsIgnoreCase(sqlColumn.GetAlias(), sqlColumn2.GetAlias()))
                    {
                        array[i] = new ColumnBinding(sqlColumn, j, null);
                        break;
                    }
                }
                if (array[i] == null)
                {
                    array[i] = new ColumnBinding(sqlColumn, -1, null);
                }
            }
            return array;
        }

        private SqlCrossApply FindDeclaringCrossApply(SqlColumn column, SqlCrossApply first)
        {
            // Only unqualified or pseudo-table columns can come from a cross-apply clause.
            SqlTable table = column.GetTable();
            if (table != null && !table.IsPseudoTable())
            {
                return null;
            }
            for (SqlCrossApply sqlCrossApply = first; sqlCrossApply != null; sqlCrossApply = sqlCrossApply.GetCrossApply())
            {
                if (sqlCrossApply.DeclaresColumn(column, false))
                {
                    return sqlCrossApply;
                }
            }
            return null;
        }

        private SqlCrossApply FindCrossApply(SqlParser parser)
        {
            // A failed parse is rethrown here, so every query path surfaces parse errors before
            // anything runs.
            if (parser.failedParseException != null)
            {
                throw parser.failedParseException;
            }
            if (parser.GetStatementType() != StatementType.SELECT)
            {
                return null;
            }
            return parser.GetSelect().GetTable().GetCrossApply();
        }

        /// <summary>
        /// Determines if the Parsed query declares a CROSS APPLY clause.
        /// </summary>
        /// <param name="parser">The Statement.</param>
        /// <returns>True if the query declares CROSS APPLY; false, otherwise.</returns>
        private bool HasCrossApply(SqlParser parser)
        {
            return FindCrossApply(parser) != null;
        }

        /// <summary>
        /// Generates an array of builders for all of the CrossApply expressions.
        /// </summary>
        /// <param name="parser">The parsed statement holding the cross-apply clauses.</param>
        /// <param name="position">The position of the first clause in the SQL statement.</param>
        /// <param name="resultSet">The result set for which to build virtual table implementations.</param>
        /// <returns>An array of virtual tables.</returns>
        private ISqlColumnBuilder[] BuildColumnBuilders(SqlParser parser, int position, IResultSet resultSet)
        {
            SqlQueryStatement sqlQueryStatement = parser.GetSelect();
            SqlCrossApply sqlCrossApply = sqlQueryStatement.GetTable().GetCrossApply();
            RecordList<ISqlColumnBuilder> builders = new RecordList<ISqlColumnBuilder>();
            // Clauses are numbered from the given position, following the chain order.
            for (int i = position; sqlCrossApply != null; sqlCrossApply = sqlCrossApply.GetCrossApply(), i++)
            {
                string text = CrossApplyRewriter.GetFunctionName(sqlCrossApply);
                if (sqlCrossApply.GetColumnDefinitions().Size() == 0)
                {
                    throw ExceptionFactory.Create("SqlException", "Table-valued function requires '{0}' at least 1 column definition in the WITH clause.", new object[] { text });
                }
                if (StringUtil.EqualsIgnoreCase("JSONTABLE", text))
                {
                    builders.Add(new JsonPathCursor(resultSet, i, sqlCrossApply));
                }
                else if (StringUtil.EqualsIgnoreCase("XMLTABLE", text))
                {
                    builders.Add(new XmlPathCursor(resultSet, i, sqlCrossApply));
                }
                else if (StringUtil.EqualsIgnoreCase("CSVTABLE", text))
                {
                    builders.Add(new DelimitedListCursor(resultSet, i, sqlCrossApply));
                }
                else if (StringUtil.EqualsIgnoreCase("DELIMITEDTABLE", text))
                {
                    // DELIMITEDTABLE produces one value per item, so it accepts exactly one column
                    // definition.
                    if (sqlCrossApply.GetColumnDefinitions().Size() > 1)
                    {
                        throw ExceptionFactory.Create("SqlException", "DELIMITEDTABLE expression only supports a single column definition.", new object[0]);
                    }
                    builders.Add(new ValueListCursor(resultSet, i, sqlCrossApply));
                }
                else
                {
                    throw ExceptionFactory.Create("SqlException", "CROSS APPLY clause is followed by unsupported table-valued function '{0}'.", new object[] { text });
                }
            }
            return builders.ToArray();
        }

        private ISqlValueReader[] BuildValueReaders(ColumnBinding[] bindings, ISqlColumnBuilder[] builders, IResultSet resultSet)
        {
            ColumnInfo[] metadata = resultSet.GetMetadata();
            ISqlValueReader[] array = new ISqlValueReader[bindings.Length];
            for (int i = 0; i < array.Length; i++)
            {
                SqlColumn sqlColumn = bindings[i].GetColumn();
                if (bindings[i].IsPassThrough())
                {
                    array[i] = new GeneralColumnMapping(sqlColumn);
                }
                else if (bindings[i].HasCrossApply())
                {
                    SqlCrossApply sqlCrossApply = bindings[i].GetCrossApply2();
                    SqlColumnDefinition columnDef = sqlCrossApply.GetColumnDef(sqlColumn.GetColumnName());
                    // This may be null if no builder claims the clause; the mapping then receives
                    // null.
                    ISqlColumnBuilder builder = FindBuilder(builders, sqlCrossApply);
                    array[i] = new DefinitionColumnMapping(i, builder, columnDef, sqlColumn.GetAlias());
                }
                else
                {
                    // Relies on the ordinal found by the alias match in BindColumns, which indexes
                    // the rewritten result's metadata.
                    array[i] = new OrdinalColumnMapping(metadata[bindings[i].GetOrdinal()], i);
                }
            }
            return array;
        }

        private ISqlColumnBuilder FindBuilder(ISqlColumnBuilder[] builders, SqlCrossApply crossApply)
        {
            ISqlColumnBuilder[] array = builders;
            foreach (ISqlColumnBuilder builder in array)
            {
                if (builder.IsCrossApply(crossApply))
                {
                    return builder;
                }
            }
            return null;
        }

        private sealed class ColumnBinding
        {
            private SqlColumn column;
            private int ordinal;
            private SqlCrossApply crossApply;

            public ColumnBinding(SqlColumn column, int ordinal, SqlCrossApply crossApply)
            {
                this.column = column;
                this.ordinal = ordinal;
                this.crossApply = crossApply;
            }

            public int GetOrdinal()
            {
                return ordinal;
            }

            public SqlColumn GetColumn()
            {
                return column;
            }

            public SqlCrossApply GetCrossApply2()
            {
                return crossApply;
            }

            public bool HasCrossApply()
            {
                return crossApply != null;
            }

            /// <summary>
            /// Matched neither a cross-apply clause nor a rewritten column, so the value comes from
            /// the column expression itself.
            /// </summary>
            public bool IsPassThrough()
            {
                return crossApply == null && ordinal < 0;
            }
        }
    }
}
