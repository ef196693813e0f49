/*
 * Runs one DELETE statement as a batch request. Build loads connection state and authenticates,
 * then sends either the rebuilt statement with bound parameters or, in passthrough mode, the query
 * text. Responses come back through Visit, which records column ordinals from schema rows and then
 * reads the deleted-row count from a data row into the affected-row alias. A session error code
 * from IsRetryableError leads to one re-login and a single retry.
 */
using System;

using EvdeFen.Sql;

namespace SqlFunctions {
	internal class SnowflakeBatchExecutor : SnowflakeRequestHandler, IQueryBuilder, IRowVisitor {
		private PropertyMap columnOrdinals = null;
		private TypedHashtable<String, ColumnInfoCollection> tables;

		public String GetName() {
			String s = null;

			return s;
		}

		public void Build(ISchemaEditor a) {
			this.Initialize(a);

			try {
				this.Authenticate();
				ExecuteDelete();
			}
			catch (FilterRule v) {
				throw v;
			}
			catch (DetailedException throwable) {
				String str = throwable.GetContext();
				// On a retryable code the cached session is deleted before logging in again; any
				// exception from this retry leaves Build as thrown, without the CoreException
				// wrapping below.
				if (IsRetryableError(str)) {
					ClearSession();
					this.Authenticate();
					ExecuteDelete();
				}
				else {
					throw throwable;
				}
			}
			catch (Exception exception) {
				throw new DetailedException("CoreException", Utilities.GetExceptionMessage(exception));
			}
		}

		public void Visit(ResultRow a) {
			if (a.dZ() != null && !Utilities.IsNullOrEmpty(a.uT("@isschema"))) {
				// Schema
				String columnName = a.uT("ColumnName");

				if (columnOrdinals == null) {
					columnOrdinals = new PropertyMap();
				}

				// Each new lower-cased column name gets the next ordinal, so the first is 0 and
				// the second is 1, and a repeated name keeps its first number.
				if (!columnOrdinals.ContainsKey(columnName.ToLower())) {
					columnOrdinals.ReplaceValue(columnName.ToLower(), columnOrdinals.GetCount());
				}
			}
			else {
				// A data row: its value is found through the ordinal recorded for "number of rows
				// deleted", so the schema rows must arrive before it.
				ObjectList annotatedArrayList = (ObjectList) a.uM();
				this.SetAffectedRows("number of rows deleted", annotatedArrayList, this.columnOrdinals);
			}
		}

		private void ExecuteDelete() {
			if (QueryPassthrough) {
				ExecutePassthrough();
				return;
			}

			EvdeFen.Sql.SqlDeleteStatement delete = this.Parser.GetDelete();

			// A DELETE that carries a SELECT is rejected before any request is sent.
			if (delete.GetSelect() != null) {
				throw new DetailedException("CoreException", Utilities.FormatWithArgs("The operation '{0}' isn't supported in as a batch operation.", new string[] {
						"DELETE"
				}));
			}

			try {
				// The table metadata is kept so that parameter binding can resolve each column's
				// declared type.
				tables = Connection.GetStatementTables(this.Parser.GetStatement());

				EvdeFen.Sql.SqlBuilder builder = EvdeFen.Sql.SqlBuilder.CreateBuilder(new SnowflakeDialect());
				builder.SetBuildOptions(ProviderConfiguration.RebuildSettings);

				// The parsed statement is re-rendered in the Snowflake dialect and JSON-escaped
				// into sqltext.
				Parameters.Tn("sqltext", Utilities.EscapeJson(builder.Build(Parser.GetStatement()), false));

				EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlValueExpression> parameterList = Parser.GetStatement().GetParameterList();

				// With no parameters, no parametertype or parametervalue entries are added.
				if (parameterList != null && parameterList.Size() > 0) {
					this.BindParameters(Parameters, parameterList, tables);
				}
			}
			catch (DetailedException ex) {
				throw ex;
			}
			catch (Exception ex) {
				throw new DetailedException("CoreException", Utilities.GetExceptionMessage(ex));
			}

			// The request runs outside the try, so its failures reach Build's handlers directly
			// and can be retried there.
			Context.CallWithOptions(new AsyncQueryCommand(), Parameters, this);
		}

		private void ExecutePassthrough() {
			try {
				EvdeFen.Sql.SqlStatement statement = this.Parser.GetStatement();

				// Text that isn't a parsed DELETE is sent as the original query with line breaks
				// flattened. A DELETE is rebuilt, and its parameters are typed from their own
				// values without table lookups.
				if (statement == null || !(statement is EvdeFen.Sql.SqlDeleteStatement)) {
					Parameters.Tn("sqltext", SnowflakeRequestHandler.EscapeString(this.Parser.GetOriginal()));
				}
				else {
					EvdeFen.Sql.SqlBuilder builder = EvdeFen.Sql.SqlBuilder.CreateBuilder(new SnowflakeDialect());
					builder.SetBuildOptions(ProviderConfiguration.RebuildSettings);

					Parameters.Tn("sqltext", Utilities.EscapeJson(builder.Build(Parser.GetStatement()), false));

					EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlValueExpression> parameterList = statement.GetParameterList();
					this.AddParameterTypes(Parameters, parameterList);
				}

				Context.CallWithOptions(new AsyncQueryCommand(), Parameters, this);
			}
			catch (DetailedException ex) {
				throw ex;
			}
			catch (Exception ex) {
				throw new DetailedException("CoreException", Utilities.GetExceptionMessage(ex));
			}
		}
	}
}
