/*
 * Runs an UPDATE, a MERGE or passthrough SQL as one asynchronous query and adds up the
 * affected-row counts the server returns. Build signs in and calls ExecuteUpdate. If the error
 * carries a retryable code, it signs in again and tries once more. ExecuteUpdate stores the
 * rebuilt SQL and any bound parameters in the shared Parameters, then passes this object as the
 * row visitor. Visit first receives schema rows, which fill columnIndexes. It then receives count
 * rows, which are summed by column name through that map.
 */
using EvdeFen.Sql;
using System;
using System.IO.Compression;

namespace SqlFunctions {
	internal class BatchUpdateHandler : SnowflakeRequestHandler, IQueryBuilder, IRowVisitor {
		/// <summary>
		/// Always returns null.
		/// </summary>
		public string GetName() {
			string name = null;
			return name;
		}

		/// <summary>
		/// Initialize runs before anything else. A FilterRule passes through unchanged. A
		/// DetailedException whose context code IsRetryableError accepts clears the session, signs
		/// in again and reruns ExecuteUpdate once; a failure in that second attempt is not caught
		/// by these clauses. Any other exception becomes a CoreException.
		/// </summary>
		public void Build(ISchemaEditor editor) {
			this.Initialize(editor);
			try {
				this.Authenticate();

				this.ExecuteUpdate();
			} catch (FilterRule ex) {
				throw ex;
			} catch (DetailedException rothrow) {
				string errorCode = rothrow.GetContext();
				if (this.IsRetryableError(errorCode)) {
					this.ClearSession();
					this.Authenticate();
					this.ExecuteUpdate();
				} else {
					throw rothrow;
				}
			} catch (System.Exception nex) {
				throw new DetailedException("CoreException", Utilities.GetExceptionMessage(nex));
			}
		}

		public void Visit(ResultRow row) {

			// A schema row carries one column name, stored lowercased with the next free ordinal:
			// the first new name gets 0, the second 1, and a repeated name keeps its first
			// ordinal.
			if (row.GetTable() != null && !Utilities.IsNullOrEmpty(row.GetValueByName("@isschema"))) {

				string columnName = row.GetValueByName("ColumnName");
				if (this.columnIndexes == null) {
					this.columnIndexes = new PropertyMap();
				}

				if (!this.columnIndexes.ContainsKey(columnName.ToLower())) {
					this.columnIndexes.ReplaceValue(columnName.ToLower(), this.columnIndexes.GetCount());
				}

			} else if (this.QueryPassthrough) {

				// Passthrough is tested before statementType because the passthrough path never
				// sets statementType. UPDATE sums two count columns, passthrough and MERGE sum
				// three, and any other type adds nothing.
				ObjectList values = (ObjectList)row.GetList();

				this.SumAffectedRows(new string[] {
					"number of rows updated",
					"number of rows inserted",
					"number of multi-joined rows updated"
				}, values, this.columnIndexes);

			} else if (this.statementType == StatementType.UPDATE) {

				ObjectList values = (ObjectList)row.GetList();
				this.SumAffectedRows(new string[] { 
					"number of rows updated", 
					"number of multi-joined rows updated" 
				}, values, this.columnIndexes);

			} else if (this.statementType == StatementType.MERGE) {

				ObjectList values = (ObjectList)row.GetList();
				this.SumAffectedRows(new string[] {
						"number of rows updated",
						"number of rows inserted",
						"number of multi-joined rows updated"
					}, values, this.columnIndexes);
				
			}
		}

		private void ExecuteUpdate() {

			if (this.QueryPassthrough) {
				this.ExecutePassthrough();

			} else {
				// Only UPDATE and MERGE go on. An UPDATE with a sub-select, or any other
				// statement, is rejected before anything is sent.
				this.statementType = this.Parser.GetStatementType();

				SqlStatement statement = null;

				if (this.statementType == StatementType.UPDATE) {
					statement = this.Parser.GetUpdate();
					if (((SqlUpdateStatement)statement).GetSelect() != null) {
						throw new DetailedException("CoreException", Utilities.FormatWithArgs("The operation '{0}' isn't supported in as a batch operation.", new string[] { "UPDATE" }));
					}
				} else if (this.statementType == StatementType.MERGE) {
					statement = this.Parser.GetMerge();
				} else {
					throw new DetailedException("CoreException", Utilities.FormatWithArgs("The statement '{0}' is not supported.", new string[] { this.Parser.GetOriginal() }));
				}

				try {

					this.tableColumns = this.Connection.s(this.Parser.GetStatement());

					SqlBuilder builder = SqlBuilder.CreateBuilder(new SnowflakeDialect());
					builder.SetBuildOptions(ProviderConfiguration.RebuildSettings);
					// The statement is regenerated in the Snowflake dialect with the rebuild
					// settings and JSON-escaped before it is stored as sqltext.
					this.Parameters.AddPair("sqltext", Utilities.EscapeJson(builder.Build(statement), false));

					SqlCollection<SqlValueExpression> parameterList = this.Parser.GetStatement().GetParameterList();
					if (parameterList != null && parameterList.Size() > 0) {
						this.BindParameters(Parameters, parameterList, this.tableColumns);
					}

				} catch (DetailedException ex) {
					throw ex;
				} catch (System.Exception nex) {
					throw new DetailedException("CoreException", Utilities.GetExceptionMessage(nex));
				}
				// This call sits outside the try, so its failures reach Build unwrapped, where a
				// retryable DetailedException triggers the second attempt.
				this.Context.CallWithOptions(new AsyncQueryCommand(), this.Parameters, this);
			}
		}

		private void ExecutePassthrough() {
			try {
				SqlStatement statement = this.Parser.GetStatement();

				// Text that did not parse, or did not parse as an UPDATE, is sent as the escaped
				// original string. Only an UPDATE is regenerated.
				if (statement == null || !(statement is SqlUpdateStatement)) {
					this.Parameters.AddPair("sqltext", SnowflakeRequestHandler.EscapeString(this.Parser.GetOriginal()));

				} else {
					SqlBuilder builder = SqlBuilder.CreateBuilder(new SnowflakeDialect());
					builder.SetBuildOptions(ProviderConfiguration.RebuildSettings);
					this.Parameters.AddPair("sqltext", Utilities.EscapeJson(builder.Build(this.Parser.GetStatement()), false));

					SqlCollection<SqlValueExpression> parameterList = statement.GetParameterList();
					this.AddParameterTypes(this.Parameters, parameterList);
				}
				this.Context.CallWithOptions(new AsyncQueryCommand(), this.Parameters, this);
			} catch (DetailedException ex) {
				throw ex;
			} catch (System.Exception nex) {
				throw new DetailedException("CoreException", Utilities.GetExceptionMessage(nex));
			}
		}
		private StatementType statementType;
		private TypedHashtable<string, ColumnInfoCollection> tableColumns;
		/// <summary>
		/// Maps each lowercase column name to its ordinal; filled from schema rows and read for
		/// every count row.
		/// </summary>
		private PropertyMap columnIndexes = null;
	}
}
