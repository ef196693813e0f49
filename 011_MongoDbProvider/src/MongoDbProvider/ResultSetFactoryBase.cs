/*
 * Shared state for result-set factories. The constructor captures the connection, client context,
 * statement and parameters, and reads the settings from the client context, so clientContext must
 * not be null. It then derives the table and collection name and picks a value converter.
 * Subclasses set catalogReader, queryState, documentWriter and rowReader inside CreateResultSet.
 */
namespace MongoDbProvider
{
	using DataConnectionProperties = EvdeFen.Sql.IDataConnectionProperties;
	using SqlStatement = EvdeFen.Sql.SqlStatement;
	using QueryParameterCollection = EvdeFen.Sql.QueryParameterCollection;
	using SqlTable = EvdeFen.Sql.SqlTable;
	using IResultSet = EvdeFen.Sql.IResultSet;

	internal abstract class ResultSetFactoryBase
	{
		protected internal readonly EvdeFen.Sql.IDataConnection connection;
		protected internal readonly ServerConnection clientContext;
		protected internal readonly SqlStatement statement;
		protected internal readonly QueryParameterCollection parameters;
		protected internal readonly MongoConnectionSettings connectionSettings;
		protected internal readonly string collectionName;
		protected internal readonly SqlTable table;
		protected internal MetadataProviderBase catalogReader;
		protected internal ReadRequest queryState;
		protected internal StatementTranslatorBase documentWriter;
		protected internal ReaderFactory rowReader;
		protected internal readonly ValueConverter2 valueConverter;

		protected internal ResultSetFactoryBase(EvdeFen.Sql.IDataConnection connection, ServerConnection clientContext, SqlStatement statement, QueryParameterCollection parameters)
		{
			this.connection = connection;
			this.clientContext = clientContext;
			this.statement = statement;
			this.parameters = parameters;
			connectionSettings = this.clientContext.GetSettings();
			// A null statement gives a null table, and the collection name then falls back to the
			// Database setting.
			table = this.statement != null ? this.statement.GetTable() : null;
			if (table != null)
			{
				collectionName = SqlHelpers.ResolveSchema(table, connectionSettings);
			}
			else
			{
				collectionName = connectionSettings.Database;
			}
			// A MongoDbConnection2 supplies its own primary formatter. Any other connection uses
			// ValueProvider.bbc.
			if (this.connection is MongoDbConnection2)
			{
				valueConverter = new ValueConverter2(((MongoDbConnection2) this.connection).GetPrimaryFormatter());
			}
			else
			{
				valueConverter = new ValueConverter2(ValueProvider.bbc);
			}
		}

		/// <summary>Creates the result set for the statement.</summary>
		protected internal abstract IResultSet CreateResultSet();
	}
}
