/*
 * Runs a statement against the cache data source. It first rewrites the statement with parameters
 * and, for inserts, creates the target cache table if it is missing. PrepareStatement must run
 * before CreateResultSet: it makes sure a parameter collection exists, lets ParameterizingModifier
 * rewrite the query, rebuilds the SQL through the Sqlite builder when anything changed, and
 * records the source table that CreateResultSet uses. Execution failures are handed to the
 * connection and rethrown through ErrorMessages3.PassThrough.
 */
using System;

using EvdeFen.Sql;

#pragma warning disable 109
namespace SqlFunctions
{
    internal class CacheInsertCommand : DataStatementBase
    {
        protected internal override void PrepareStatement()
        {
            if (this.parameters == null)
            {
                this.parameters = new QueryParameterCollection();
            }
            // The modifier fills this.parameters. When Modify returns true the query is
            // regenerated and reparsed, so the sourceTable read below comes from the rewritten
            // query.
            ParameterizingModifier modifier = new ParameterizingModifier(this.connection, this.parameters);
            if (modifier.Modify(this.query))
            {
                SqlBuilder sqlBuilder = SqlBuilder.CreateBuilder("Sqlite");
                this.query = SqlParser.Parse(sqlBuilder.Build(this.query.GetStatement()));
            }
            this.sourceTable = this.GetSourceTable();
            base.PrepareStatement();
        }
        protected internal override IResultSet CreateResultSet()
        {
            IDataAccess dataAccess = this.connection.y(false);
            if (this.query.GetInsert() != null)
            {
                // Only statements with an insert part get the table check; any other statement
                // runs directly.
                this.EnsureCacheTable(dataAccess, this.sourceTable);
            }
            IResultSet result;
            try
            {
                result = dataAccess.ExecuteQuery(new SQLQuery(this.query, this.commandType, null, null), this.parameters, this.behavior);
            }
            catch (Exception ex)
            {
                // Both the original query text and the exception message are passed to
                // connection.Xk before the exception is rethrown.
                this.connection.Xk("Executed query: " + this.query.GetOriginal() + ". ", 0);
                this.connection.Xk("Cache failed: " + Utilities.GetExceptionMessage(ex) + ".", 0);
                throw ErrorMessages3.PassThrough(ex);
            }
            return result;
        }
        private void EnsureCacheTable(IDataAccess dataAccess, SqlTable table)
        {
            if (!TableHelper.TableExists(dataAccess, table))
            {
                string text = "CACHE SCHEMA ONLY SELECT * FROM [" + table.GetName() + "]";
                IResultSet resultSet = null;
                // Creates the table by running a schema-only cache statement for the same name.
                // The finally block releases the statement's resources whether or not execution
                // succeeds.
                DataStatementBase statement = new StatementFactory().CreateField(this.connection, 1, text);
                try
                {
                    resultSet = statement.Execute(null);
                    resultSet.Close();
                }
                finally
                {
                    if (resultSet != null)
                    {
                        resultSet.Close();
                    }
                    if (statement != null)
                    {
                        statement.CloseResources();
                    }
                }
            }
        }
    }
}
