/*
 * Builds the result set for a query on one collection. It first creates a query builder and a
 * ReadRequest, copies limit and offset, and picks a column reader by the paging flag and a row
 * reader by the shape of the selected columns. It then writes the statement into header and footer
 * bytes on the ReadRequest and wraps either a BsonPageResultSet or a ChunkedReader in a
 * PagingResultSet. A limit of 0 returns an EmptyResultSet carrying the column metadata before any
 * bytes are written. Any text gathered in the errors buffer while writing ends in one exception.
 */
namespace MongoDbProvider
{
	using DataConnectionProperties = EvdeFen.Sql.IDataConnectionProperties;
	using SqlStatement = EvdeFen.Sql.SqlStatement;
	using SqlTable = EvdeFen.Sql.SqlTable;
	using QueryParameterCollection = EvdeFen.Sql.QueryParameterCollection;
	using IResultSet = EvdeFen.Sql.IResultSet;
	using SqlQueryStatement = EvdeFen.Sql.SqlQueryStatement;
	using ColumnInfo = EvdeFen.Sql.ColumnInfo;

	internal sealed class DocumentFindFactory : ResultSetFactoryBase
	{
		private readonly bool chunkedOption;
		private readonly bool usePaging;

		/// <summary>
		/// Both shorter constructors forward to the full one, defaulting chunkedOption to false
		/// and, here, usePaging to false as well.
		/// </summary>
		public DocumentFindFactory(EvdeFen.Sql.IDataConnection connection, ServerConnection clientContext, SqlStatement statement, QueryParameterCollection parameters) : this(connection, clientContext, statement, parameters, false, false)
		{
		}

		public DocumentFindFactory(EvdeFen.Sql.IDataConnection connection, ServerConnection clientContext, SqlStatement statement, QueryParameterCollection parameters, bool usePaging) : this(connection, clientContext, statement, parameters, false, usePaging)
		{
		}

		public DocumentFindFactory(EvdeFen.Sql.IDataConnection connection, ServerConnection clientContext, SqlStatement statement, QueryParameterCollection parameters, bool chunkedOption, bool usePaging) : base(connection, clientContext, statement, parameters)
		{
			this.chunkedOption = chunkedOption;
			this.usePaging = usePaging;
		}

		protected internal override IResultSet CreateResultSet()
		{
			SqlQueryStatement query = (SqlQueryStatement) statement;
			TextBuffer errors = new TextBuffer();
			documentWriter = new QueryBuilderBase(connection, connectionSettings, errors);
			queryState = new ReadRequest(collectionName, table.GetName(), connectionSettings.SlaveOk, connectionSettings.NoCursorTimeout);
			// -1 means the statement has no limit or offset, so the ReadRequest fields are left as
			// constructed.
			if (query.GetLimit() != -1)
			{
				queryState.MaxRows = query.GetLimit();
			}
			if (query.GetOffset() != -1)
			{
				queryState.Skip = query.GetOffset();
			}
			if (this.usePaging)
			{
				catalogReader = new DirectColumnReader(connection, clientContext, connection.GetCatalogName());
			}
			else
			{
				catalogReader = new ConnectionColumnReader(connection, clientContext, connection.GetCatalogName());
			}
			// A formula column named by a textual type, or columns without a common prefix, go
			// through a ColumnMapping. Otherwise the columns are built into one PathNode tree,
			// passing only the first character of PeriodsSeparator, "." by default.
			if (SqlHelpers.HasFormulaColumnNamed(query, SqlHelpers.TextualTypeNames) || !SqlHelpers.HasCommonColumnPrefix(query))
			{
				ColumnMapping mapping = ColumnMapping.FromStatement(query, connectionSettings);
				// With exactly one selected column the mapping is built but not used, and
				// EmptyReaderFactory is chosen.
				if (1 == query.GetColumns().Size())
				{
					rowReader = new EmptyReaderFactory(connectionSettings);
				}
				else
				{
					rowReader = new ArrayReaderFactory(connectionSettings, mapping.mappings);
				}
			}
			else
			{
				rowReader = new SingleRootReaderFactory(connectionSettings, PathNode.BuildFromColumns(query.GetColumns(), connectionSettings.PeriodsSeparator[0]));
			}
			ColumnInfo[] cols = catalogReader.GetColumnsByValue(collectionName, statement);
			// Column metadata is read first, so a LIMIT 0 query still reports its columns without
			// sending anything.
			if (query.GetLimit() == 0)
			{
				return new EmptyResultSet(cols);
			}
			documentWriter.Initialize(statement);
			queryState.HeaderBytes = documentWriter.GetHeaderBytes();
			queryState.Payload = documentWriter.GetFooterBytes();
			// The check runs only after both byte arrays are stored, so a failed write still
			// reaches this point before throwing.
			if (errors.n() > 0)
			{
				throw MessageResources.CreateException(null, "Failed to write bson, {0}", new object[] { errors.ToString() });
			}
			IResultSet ret = null;
			if (this.usePaging)
			{
				ret = new PagingResultSet(cols, new BsonPageResultSet(clientContext, queryState, rowReader), valueConverter, connectionSettings);
			}
			else
			{
				ret = new PagingResultSet(cols, new ChunkedReader(clientContext, queryState, rowReader, chunkedOption), valueConverter, connectionSettings);
			}
			return ret;
		}
	}
}
