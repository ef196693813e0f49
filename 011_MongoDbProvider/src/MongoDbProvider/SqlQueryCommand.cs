/*
 * Turns a parsed SQL query into the executor that will run it against the provider. The
 * constructor resolves the schema, loads the table metadata, checks comparison operators with
 * ComparisonTypeValidator when there is a select part, and lets BsonPathSqlModifier rewrite a
 * clone of the parse. CreateExecutor chooses by the rewritten statement's type, by whether
 * TableReference resolves its table, and for plain selects by the "collection" setting. CREATE
 * statements are rejected as unsupported.
 */
using System;
using System.Data;
using EvdeFen.Sql;

namespace MongoDbProvider
{
	/*
		Chooses the result set factory for a parsed statement.
	*/
	internal sealed class SqlQueryCommand : ISessionProvider
	{
		readonly IDataConnection connection;
		readonly ServerConnection server;
		readonly SqlStatement statement;
		readonly QueryParameterCollection parameters;
		readonly SQLQuery sqlQuery;
		public SqlQueryCommand(IDataConnection connection, ServerConnection schema, SQLQuery query, QueryParameterCollection queryParameters)
		{
			this.connection = connection;
			server = schema;
			parameters = queryParameters;
			sqlQuery = query;
			String collectionName = (String)query.GetSettings().GetValue("collection");
			SqlTable table = query.GetQuery().GetStatement().GetTable();
			String schemaName = SqlHelpers.ResolveSchema(table, schema.GetSettings());
			// The metadata comes from the catalog of the connection, the resolved schema, and the
			// table name as parsed.
			TableMetadata cs = DataTypeMapper.GetTableMetadata(connection, connection.GetCatalogName(), schemaName, table.GetName());
			if (query.GetQuery().GetSelect() != null) {
				ComparisonTypeValidator validator = new ComparisonTypeValidator(cs);
				// This check sees the original statement, so operator errors surface before any
				// path rewriting is done.
				query.GetQuery().GetStatement().Accept(validator);
			}
			BsonPathSqlModifier resource = new BsonPathSqlModifier(cs, collectionName);
			SqlParser query2 = (SqlParser)query.GetQuery().Clone();
			// Only the clone is modified, and sqlQuery keeps the original parse for the statement
			// type and the error text.
			resource.Modify(query2);
			statement = query2.GetStatement();
		}
		public ResultSetFactoryBase CreateExecutor()
		{
			ResultSetFactoryBase result = null;
			if (sqlQuery.GetQuery().GetStatementType() == StatementType.CREATE) {
				// The error message quotes the original query text.
				throw MessageResources.CreateException(null, "The query '{0}' is not supported.", new Object[] { sqlQuery.GetQuery().GetOriginal() });
			}
			// When this resolves, selects and inserts use the generic factories, and UPDATE or
			// DELETE throws not-implemented.
			TableReference schema = TableReference.ResolveTableName(statement.GetTable(), connection);
			if (statement is SqlQueryStatement) {
				SqlQueryStatement select = (SqlQueryStatement)statement;
				if (schema != null) {
					result = new SelectResultSetFactory(connection, server, statement, parameters);
				} else if (SqlHelpers.HasFormulaColumnNamed(select, SqlHelpers.AggregateNames) || select.IsDistinct() || select.GetGroupBy().Size() > 0) {
					result = new FindCommand2(connection, server, select, parameters);
				} else if (sqlQuery.GetSettings() != null && sqlQuery.GetSettings().ContainsKey("collection")) {
					String collectionName = (String)sqlQuery.GetSettings().GetValue("collection");
					// The lookup counts only source views, in the statement's schema or else the
					// settings' Database, matched without regard to case.
					bool exists = SqlHelpers.TableOrViewExists(connection, true, statement.GetTable().GetSchema() != null ? statement.GetTable().GetSchema() : server.GetSettings().Database, collectionName);
					if (exists) {
						// A matching source view returns FindFirstBatchCommand at once instead of
						// falling through to the final return.
						return new FindFirstBatchCommand(connection, server, statement, parameters);
					}
					// Both non-view paths build the same DocumentFindFactory with its trailing
					// flag set to true.
					result = new DocumentFindFactory(connection, server, select, parameters, true);
				} else {
					result = new DocumentFindFactory(connection, server, select, parameters, true);
				}
			} else if (statement is SqlInsertStatement || statement is SqlXsertStatement) {
				if (schema != null) {
					result = new ValueCommand(connection, server, statement, parameters);
				} else {
					SqlInsertStatement insert = (SqlInsertStatement)statement;
					// INSERT ... SELECT uses InsertCommand4, and a plain INSERT uses
					// InsertIdCommand with the parameters.
					if (insert.GetSelect() != null) {
						result = new InsertCommand4(connection, server, statement);
					} else {
						result = new InsertIdCommand(connection, server, statement, parameters);
					}
				}
			} else if (statement is SqlUpdateStatement) {
				if (schema != null) {
					throw MessageResources.CreateException(null, "This feature has not yet been implemented.", new Object[0]);
				}
				SqlUpdateStatement update = (SqlUpdateStatement)statement;
				if (update.GetSelect() != null) {
					result = new UpdateCommand3(connection, server, update);
				} else {
					result = new CursorCommand(connection, server, update, parameters);
				}
			} else if(statement is SqlDeleteStatement) {
				if (schema != null) {
					throw MessageResources.CreateException(null, "This feature has not yet been implemented.", new Object[0]);
				}
				SqlDeleteStatement delete = (SqlDeleteStatement)statement;
				// DELETE with a SELECT part uses DeleteCommand4, and any other DELETE uses
				// BatchCommand with the parameters.
				if (delete.GetSelect() != null) {
					result = new DeleteCommand4(connection, server, delete);
				} else {
					result = new BatchCommand(connection, server, delete, parameters);
				}
			} else if (statement is SqlDropStatement) {
				result = new CreateCommand(connection, server, (SqlDropStatement) statement);
			}
			// Statement types not matched above return null.
			return result;
		}
	}
}
