/*
 * Acts as one link in a chain of IDataAccess objects. Connection, transaction and catalog calls go
 * straight to Next, with fixed defaults when there is no next link. ExecuteQuery takes one of four
 * paths: hand the statement to Next unchanged, evaluate a table-less constant select locally, run
 * a union on Next and re-describe its columns, or normalize any select, let Next execute it and
 * wrap the rows in a sorting and formula layer. The connection options read at each call, together
 * with forwardSelects read once at construction, decide which path is taken.
 */
using System;
using System.Runtime.CompilerServices;
using EvdeFen;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class ForwardingDataAccess : IDataAccess
	{
		protected internal readonly IDataAccess Next;

		protected internal readonly IDataSession Connection;

		private bool forwardSelects;

		public ForwardingDataAccess(IDataConnection connection, IDataAccess next)
		{
			// The connection must also be an IDataSession; otherwise this cast throws
			// InvalidCastException.
			Connection = (IDataSession)connection;
			Next = next;
			// Read once, so later property changes on the session do not affect this instance.
			forwardSelects = Connection.GetBoolProperty("", false);
		}

		/// <summary>
		/// Without a next link, the defaults are auto-commit on, isolation level 0 and empty
		/// arrays. The exceptions are foreign keys, statements and prepared results, which come
		/// back null.
		/// </summary>
		public bool GetAutoCommit()
		{
			bool result;
			if (Next != null)
			{
				result = Next.GetAutoCommit();
			}
			else
			{
				result = true;
			}
			return result;
		}

		public void SetAutoCommit(bool autoCommit)
		{
			if (Next != null)
			{
				Next.SetAutoCommit(autoCommit);
			}
		}

		public void BeginTransaction()
		{
			if (Next != null)
			{
				Next.BeginTransaction();
			}
		}

		public void CommitTransaction()
		{
			if (Next != null)
			{
				Next.CommitTransaction();
			}
		}

		public void RollbackTransaction()
		{
			if (Next != null)
			{
				Next.RollbackTransaction();
			}
		}

		public int GetIsolationLevel()
		{
			int result;
			if (Next != null)
			{
				result = Next.GetIsolationLevel();
			}
			else
			{
				result = 0;
			}
			return result;
		}

		public void SetIsolationLevel(int level)
		{
			if (Next != null)
			{
				Next.SetIsolationLevel(level);
			}
		}

		public void Reset()
		{
		}

		public CatalogInfo[] GetCatalogs()
		{
			CatalogInfo[] result;
			if (Next != null)
			{
				result = Next.GetCatalogs();
			}
			else
			{
				result = new CatalogInfo[0];
			}
			return result;
		}

		public SchemaInfo[] GetSchemas(string catalog)
		{
			SchemaInfo[] result;
			if (Next != null)
			{
				result = Next.GetSchemas(catalog);
			}
			else
			{
				result = new SchemaInfo[0];
			}
			return result;
		}

		public TableInfo[] GetTables(string catalog, string schema, string table, string[] types)
		{
			TableInfo[] result;
			if (Next != null)
			{
				result = Next.GetTables(catalog, schema, table, types);
			}
			else
			{
				result = new TableInfo[0];
			}
			return result;
		}

		public ColumnInfo[] GetColumns(string catalog, string schema, string table)
		{
			ColumnInfo[] result;
			if (Next != null)
			{
				result = Next.GetColumns(catalog, schema, table);
			}
			else
			{
				result = new ColumnInfo[0];
			}
			return result;
		}

		public ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int kind)
		{
			ForeignKeyInfo[] result;
			if (Next != null)
			{
				result = Next.GetForeignKeys(catalog, schema, table, kind);
			}
			else
			{
				result = null;
			}
			return result;
		}

		public IndexInfo[] GetIndexes(string catalog, string schema, string table)
		{
			IndexInfo[] result;
			if (Next != null)
			{
				result = Next.GetIndexes(catalog, schema, table);
			}
			else
			{
				result = new IndexInfo[0];
			}
			return result;
		}

		public SpInfo[] GetProcedures(string catalog, string schema, string procedure)
		{
			SpInfo[] result;
			if (Next != null)
			{
				result = Next.GetProcedures(catalog, schema, procedure);
			}
			else
			{
				result = new SpInfo[0];
			}
			return result;
		}

		public SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure)
		{
			SpParameterInfo[] result;
			if (Next != null)
			{
				result = Next.GetProcedureParameters(catalog, schema, procedure);
			}
			else
			{
				result = new SpParameterInfo[0];
			}
			return result;
		}

		public IDataStatement CreateStatement(SQLQuery query)
		{
			IDataStatement result;
			if (Next != null)
			{
				result = Next.CreateStatement(query);
			}
			else
			{
				result = null;
			}
			return result;
		}

		public PreparedResult PrepareQuery(IDataStatement statement)
		{
			PreparedResult result;
			if (Next != null)
			{
				result = Next.PrepareQuery(statement);
			}
			else
			{
				result = null;
			}
			return result;
		}

		public IResultSet ExecuteQuery(IDataStatement statement, QueryParameterCollection parameters, int mode)
		{
			SQLQuery sqlQuery = statement.GetQuery();
			// Command type 1 together with forwardSelects or a pass-through statement goes to Next
			// untouched. If there is no next link, execution falls through to the local paths
			// below.
			if (sqlQuery.GetCommandType() == 1 && (forwardSelects || sqlQuery.GetQuery().GetStatement() is SqlPassThroughStatement))
			{
				if (Next != null)
				{
					return Next.ExecuteQuery(statement, parameters, mode);
				}
			}
			IResultSet result;
			SqlParser query = sqlQuery.GetQuery();
			// A select whose table name is empty is evaluated here only when selects are not
			// forwarded and the connection does not declare SupportNoTableQuery.
			if (!forwardSelects && !Connection.GetBoolOption(DbOptions.SupportNoTableQuery, false) && query.GetSelect() != null && query.GetSelect().GetTableName().Equals(""))
			{
				result = ExecuteConstantSelect(query);
			}
			else if (query.GetSelect() is SqlSelectUnionStatement)
			{
				result = ExecuteUnion(statement, parameters, mode);
			}
			else
			{
				// Normalization works on a clone, so query still holds the caller's parser and the
				// result layer below is built from it, while Next executes the normalized copy.
				SqlParser normalized = query;
				if (query.GetSelect() != null)
				{
					normalized = NormalizeQuery(query);
					// Parameters are bound into the normalized parser unless the mode carries flag
					// two.
					if (!ConnectionModeFlags.HasFlagTwo(mode))
					{
						DataConnectionHelper.BindStatementParameters(normalized, parameters, Connection.GetSourceDateTimeFormats());
					}
					// Replaces the statement's query so that Next sees the normalized parser.
					statement.GetQuery().SetQuery(normalized);
				}
				IResultSet inner = null;
				// Exceptions from Next are raised before the try block, so only failures in the
				// wrapping below close inner.
				if (Next != null)
				{
					inner = Next.ExecuteQuery(statement, parameters, mode);
				}
				try
				{
					SqlStatement sqlStatement = query.GetStatement();
					SqlTable table = null;
					if (sqlStatement != null)
					{
						table = sqlStatement.GetTable();
					}
					if (table == null)
					{
						table = new SqlTable("");
					}
					if (query.GetSelect() != null)
					{
						SqlParser expanded = null;
						// When either parser selects *, QueryCompiler.a receives the original
						// query and the inner result set, and its output replaces query when it is
						// not equal.
						if ((normalized.GetSelect() != null && normalized.GetSelect().IsAsteriskQuery()) || (query.GetSelect() != null && query.GetSelect().IsAsteriskQuery()))
						{
							expanded = QueryCompiler.a(query, inner);
							if (!expanded.Equals(query))
							{
								query = expanded;
							}
						}
						// Subquery columns in the select list are replaced in place by plain
						// columns named by their alias, so the result layer treats them as
						// ordinary columns of inner.
						if (query.GetStatement() is SqlQueryStatement)
						{
							SqlCollection<SqlColumn> columns = query.GetStatement().GetColumns();
							for (int i = 0; i < columns.Size(); i++)
							{
								SqlColumn column = columns.Get(i);
								if (column is SqlSubQueryColumn)
								{
									columns.Set(i, new SqlGeneralColumn(column.GetAlias()));
								}
							}
						}
						// The third argument is the SourceResolvesAliases option, the same one
						// handed to AliasColumnModifier in NormalizeQuery.
						result = new ResultSetChain(Connection, inner).WithStatementSorting(new FormulaBuilder(), query.GetStatement(), Connection.GetBoolOption(DbOptions.SourceResolvesAliases, false)).GetResultSet();
					}
					else
					{
						// Non-select statements return the next link's result as is, which is null
						// when there is no next link.
						result = inner;
					}
				}
				catch (Exception)
				{
					// Errors from closing inner are swallowed so that throw; rethrows the original
					// exception with its stack trace.
					if (inner != null)
					{
						try
						{
							inner.Close();
						}
						catch (Exception)
						{
						}
					}
					throw;
				}
			}
			return result;
		}

		public void TestConnection()
		{
			if (Next != null)
			{
				Next.TestConnection();
			}
		}

		public void Connect()
		{
			if (Next != null)
			{
				Next.Connect();
			}
		}

		public void Disconnect()
		{
			if (Next != null)
			{
				Next.Disconnect();
			}
		}

		public IDataAccess GetNext()
		{
			IDataAccess result = Next;
			return result;
		}

		public void CancelQuery(IDataStatement statement)
		{
			if (Next != null)
			{
				Next.CancelQuery(statement);
			}
		}

		/// <summary>
		/// Requires a select, and ExecuteQuery calls it only when GetSelect is non-null. The four
		/// modifiers run in a fixed order on one clone. Each Modify result is stored before the
		/// check, so every modifier runs even after an earlier one reports a change. If any of them
		/// changed the copy, it is re-normalized with FixUniqueAlias and returned; otherwise the
		/// original instance is returned, which callers can test by reference. Any exception is
		/// wrapped in a LogException that keeps the original as its inner exception.
		/// </summary>
		public SqlParser NormalizeQuery(SqlParser query)
		{
			SqlParser copy = (SqlParser)query.Clone();
			IFunctionResolver functionResolver = Connection.GetFunctionResolver(copy == null ? null : copy.GetStatement());
			AliasColumnResolver aliasResolver = new AliasColumnResolver(copy.GetSelect().GetColumns());
			// Its column lists are collected from the copy here, before aliasResolver.Modify runs.
			AliasColumnModifier aliasModifier = new AliasColumnModifier(copy, Connection.GetBoolOption(DbOptions.SourceResolvesAliases, false));
			SelectColumnRewriter columnRewriter = new SelectColumnRewriter(functionResolver, copy);
			DefaultColumnInjector columnInjector = new DefaultColumnInjector(copy, Connection.GetBoolOption(DbOptions.SourceResolvesConstantColumns, false), Connection);
			try
			{
				bool num = aliasResolver.Modify(copy);
				bool flag = aliasModifier.Modify(copy);
				bool flag2 = columnRewriter.Modify(copy);
				bool flag3 = columnInjector.Modify(copy);
				if (num || flag || flag2 || flag3)
				{
					NormalizationOptionBuilder optionBuilder = new NormalizationOptionBuilder();
					optionBuilder.Config(NormalizationOptions.FixUniqueAlias, (object)true);
					copy.Normalize(optionBuilder.Build(), null);
					return copy;
				}
				return query;
			}
			catch (Exception ex)
			{
				throw new LogException("FuncAliasContext", StringUtil.qD(ex), ex);
			}
		}

		/// <summary>
		/// Evaluates a select whose columns are all constant against one empty row; for example,
		/// SELECT 1, 'a' is evaluated over that single row. Any non-constant column raises an
		/// error, and a missing statement or column list returns null.
		/// </summary>
		public IResultSet ExecuteConstantSelect(SqlParser query)
		{
			if (query != null && query.GetStatement() != null && query.GetStatement().GetColumns() != null)
			{
				SqlCollection<SqlColumn> columns = query.GetStatement().GetColumns();
				foreach (SqlColumn item in columns)
				{
					if (!SqlUtilities.IsConstantColumn(item))
					{
						throw ErrorFactory.o("Core", ErrorFactory.W("The table name is not specified.", new object[0]), new object[0]);
					}
				}
				IResultSet singleRow = new ResultSetChain(Connection, null).WithSingleRow(new ColumnInfo[0], new ValueList()).GetResultSet();
				SqlFormulaContext context = new SqlFormulaContext(Connection, null, null, new ColumnInfo[0]);
				context.SetOption(DbOptions.SourceResolvesFunctions, "Disable");
				WrapperResultSet wrapper = new WrapperResultSet(Connection, query.GetStatement(), singleRow);
				wrapper.SetMetadataResolver(new ColumnAliasResolver(singleRow.GetMetadata()));
				wrapper.SetRowState(context);
				wrapper.SetUseAliasNames(false);
				wrapper.Initialize();
				return wrapper;
			}
			return null;
		}

		/// <summary>
		/// Runs the whole union on Next, then describes its result with a synthetic select. The
		/// select's columns mirror inner's metadata (catalog, schema, table alias, name and alias),
		/// and its table keeps the original statement's table name and alias. True is passed where
		/// ExecuteQuery passes the SourceResolvesAliases option.
		/// </summary>
		private IResultSet ExecuteUnion(IDataStatement statement, QueryParameterCollection parameters, int mode)
		{
			IResultSet inner = null;
			SQLQuery query = statement.GetQuery();
			SqlParser parser = query.GetQuery();
			if (Next != null)
			{
				inner = Next.ExecuteQuery(statement, parameters, mode);
			}
			SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
			ColumnInfo[] array = inner.GetMetadata();
			foreach (ColumnInfo info in array)
			{
				SqlGeneralColumn column = new SqlGeneralColumn(new SqlTable(info.GetCatalogName(), info.GetSchemaName(), info.GetTableAlias()), info.GetColumnName(), info.GetColumnAlias());
				column.SetMetadata(new SqlColumnMeta(info));
				columns.Add(column);
			}
			SqlStatement select = new SqlSelectStatement(null);
			select.SetColumns(columns);
			SqlTable sourceTable = parser.GetStatement().GetTable();
			SqlTable table = new SqlTable(sourceTable.GetName(), sourceTable.GetAlias());
			select.SetTable(table);
			return new ResultSetChain(Connection, inner).WithStatementSorting(new FormulaBuilder(), select, true).GetResultSet();
		}
	}
}
