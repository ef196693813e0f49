/*
 * Validates a parsed SQL query against its table metadata, rewrites a copy of it, and maps the
 * rewritten statement to the executor that will run it. The constructor resolves the schema, loads
 * the table metadata, runs ComparisonTypeValidator when there is a select part, and lets
 * BsonPathSqlModifier modify a clone. CreateExecutor then branches on the clone's statement type
 * and on whether TableReference can resolve its table. CREATE statements are refused with a
 * table-already-exists error.
 */
using System;
using System.Data;
using EvdeFen.Sql;

namespace MongoDbProvider
{
	/*
		Chooses the result set factory for a parsed statement.
	*/
	internal sealed class CreateTableCommand3 : ISessionProvider
	{
		readonly IDataConnection connection;
		readonly ServerConnection server;
		readonly SqlStatement statement;
		readonly QueryParameterCollection parameters;
		readonly SQLQuery sqlQuery;
		public CreateTableCommand3(IDataConnection connection, ServerConnection schema, SQLQuery query, QueryParameterCollection queryParameters)
		{
			this.connection = connection;
			server = schema;
			parameters = queryParameters;
			sqlQuery = query;
			// The "collection" setting is read without a presence check, and the same name is
			// passed to the path modifier.
			String collectionName = (String)query.GetSettings().GetValue("collection");
			SqlTable table = query.GetQuery().GetStatement().GetTable();
			// The schema is the table's own qualifier, or the connection settings' Database when
			// the table has none.
			String schemaName = SqlHelpers.ResolveSchema(table, schema.GetSettings());
			TableMetadata cs = DataTypeMapper.GetTableMetadata(connection, connection.GetCatalogName(), schemaName, table.GetName());
			// Validation runs on the original statement, before any rewriting, and only when the
			// query has a select part.
			if (query.GetQuery().GetSelect() != null) {
				ComparisonTypeValidator validator = new ComparisonTypeValidator(cs);
				query.GetQuery().GetStatement().Accept(validator);
			}
			BsonPathSqlModifier resource = new BsonPathSqlModifier(cs, collectionName);
			// The rewrite works on a clone so that sqlQuery keeps the unmodified parse, which
			// CreateExecutor still reads for the statement type and the table name.
			SqlParser query2 = (SqlParser)query.GetQuery().Clone();
			resource.Modify(query2);
			statement = query2.GetStatement();
		}
		public ResultSetFactoryBase CreateExecutor()
		{
			ResultSetFactoryBase result = null;
			if (sqlQuery.GetQuery().GetStatementType() == StatementType.CREATE) {
				throw TableErrorFactory.CreateException(null, "The table [{0}] already exists.", new Object[] { sqlQuery.GetQuery().GetStatement().GetTableName() });
			}
			// A non-null result sends SELECT and INSERT to the generic factories below, while
			// UPDATE and DELETE on such a table are refused.
			TableReference schema = TableReference.ResolveTableName(statement.GetTable(), connection);
			if (statement is SqlQueryStatement) {
				SqlQueryStatement select = (SqlQueryStatement)statement;
				if (schema != null) {
					result = new SelectResultSetFactory(connection, server, statement, parameters);
				} else if (SqlHelpers.HasFormulaColumnNamed(select, SqlHelpers.AggregateNames) || select.IsDistinct() || select.GetGroupBy().Size() > 0) {
					result = new FindCommand2(connection, server, select, parameters);
				} else {
					String collectionName = (String)sqlQuery.GetSettings().GetValue("collection");
					// Only views marked as source views count, searched in the statement's schema
					// or else the settings' Database, and matched by name without regard to case.
					bool exists = SqlHelpers.TableOrViewExists(connection, true, statement.GetTable().GetSchema() != null ? statement.GetTable().GetSchema() : server.GetSettings().Database, collectionName);
					if (exists) {
						// A matching view returns at once, skipping the final return of result.
						return new FindCommand4(connection, server, statement, parameters);
					}
					result = new DocumentFindFactory(connection, server, (SqlStatement)select, parameters);
				}
			} else if (this.statement is SqlInsertStatement || statement is SqlXsertStatement) {
				if (schema != null) {
					result = new ValueCommand(connection, server, statement, parameters);
				} else {
					SqlInsertStatement insert = (SqlInsertStatement)statement;
					// INSERT ... SELECT goes to InsertCommand4 without parameters, and a plain
					// INSERT goes to InsertIdCommand with them.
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
				// An UPDATE driven by a SELECT goes to UpdateCommand3, and any other UPDATE goes
				// to CursorCommand with the parameters.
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
				if (delete.GetSelect() != null) {
					result = new DeleteCommand4(connection, server, delete);
				} else {
					result = new BatchCommand(connection, server, delete, parameters);
				}
			} else if (statement is SqlDropStatement) {
				result = new CreateCommand(connection, server, statement);
			}
			// A statement type that matches no branch leaves result null.
			return result;
		}
	}
}
