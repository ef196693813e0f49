/*
 * Builds a streaming result set for a query whose table parses as a TableReference, covering
 * joined collections. It creates a JoinQueryBuilder and a MongoColumnInfoProvider, and passes the
 * reference's DatabaseName to the ReadRequest. It copies limit and offset as DocumentFindFactory
 * does. A FieldMapping splits the columns into the collection's own and the joined ones for a
 * MultiRootReaderFactory. Unlike DocumentFindFactory, the bytes are written before the LIMIT 0
 * check, and there is no error buffer.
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

	internal sealed class SelectResultSetFactory : ResultSetFactoryBase
	{
		protected internal SelectResultSetFactory(EvdeFen.Sql.IDataConnection connection, ServerConnection clientContext, SqlStatement statement, QueryParameterCollection parameters) : base(connection, clientContext, statement, parameters)
		{
		}

		protected internal override IResultSet CreateResultSet()
		{
			SqlQueryStatement query = (SqlQueryStatement) statement;
			// info is used without a null check, so the table must parse to a TableReference.
			TableReference info = TableReference.ParseTableName(table);
			documentWriter = new JoinQueryBuilder(connection, connectionSettings, info);
			catalogReader = new MongoColumnInfoProvider(clientContext, connection.GetCatalogName());
			queryState = new ReadRequest(collectionName, info.DatabaseName, connectionSettings.SlaveOk);
			if (query.GetLimit() != -1)
			{
				queryState.MaxRows = query.GetLimit();
			}
			if (query.GetOffset() != -1)
			{
				queryState.Skip = query.GetOffset();
			}
			FieldMapping mapping = FieldMapping.BuildMapping(statement);
			rowReader = new MultiRootReaderFactory(connectionSettings, info.NamespacePath, mapping.OwnColumns, mapping.JoinedColumns);
			documentWriter.Initialize(statement);
			queryState.HeaderBytes = documentWriter.GetHeaderBytes();
			queryState.Payload = documentWriter.GetFooterBytes();
			ColumnInfo[] cols = catalogReader.GetColumnsByValue(collectionName, statement);
			// The bytes are already built at this point, but a limit of 0 still returns only the
			// column metadata.
			if (query.GetLimit() == 0)
			{
				return new EmptyResultSet(cols);
			}
			IResultSet ret = new StreamResultSet(cols, new ChunkedReader(clientContext, queryState, rowReader), valueConverter, connectionSettings);
			return ret;
		}
	}
}
