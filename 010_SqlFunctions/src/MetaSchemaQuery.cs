/*
 * Answers a metadata query by rewriting it, then reading the result either through a catalog
 * select or from seven cache tables that it builds in a data session. ApplyRewrites must run
 * first: it checks that the meta query parses as a SELECT and stores the rewritten text that both
 * read paths parse. On the cache path, EnsureCache fills the cache tables once from the context's
 * table lists, their columns, stored procedures and foreign-key rows. Each row is written by a
 * parameterized INSERT built from the static column definitions. Row ids are bracketed name paths
 * that link rows across the tables, and a failure while reading drops every cache table so that a
 * later read rebuilds them.
 */
using System;
using System.Collections.Generic;
using EvdeFen.Sql;
namespace SqlFunctions
{
	internal class MetaSchemaQuery : DataQueryBase
	{
		/// <summary>
		/// Holds the seven cache table names. ReadFromCache walks this list to drop every table
		/// after a failure, so a new cache table must be added here as well as in
		/// CreateCacheTables.
		/// </summary>
		protected internal static string[] MetaTableNames;
		/// <summary>
		/// Created on first use by BuildTableName and then shared by all instances.
		/// </summary>
		private static SqlBuilder sharedBuilder;
		private static string tablesTable;
		private static string tableColumnsTable;
		private static string constraintsTable;
		private static string constraintColumnsTable;
		private static string proceduresTable;
		private static string procedureParametersTable;
		private static string foreignKeysTable;
		private static SqlColumnDefinition[] constraintColumnsDefinition;
		private static SqlColumnDefinition[] constraintsDefinition;
		private static SqlColumnDefinition[] procedureParametersDefinition;
		private static SqlColumnDefinition[] proceduresDefinition;
		private static SqlColumnDefinition[] tableColumnsDefinition;
		private static SqlColumnDefinition[] tablesDefinition;
		private static SqlColumnDefinition[] foreignKeysDefinition;
		/// <summary>
		/// Chosen once per instance in ApplyRewrites and kept for later rewrites.
		/// </summary>
		private IStringTransform queryTransform = null;
		/// <summary>
		/// Set by ApplyRewrites. ReadFromCatalog and ReadFromCache both parse this text, so they
		/// need ApplyRewrites to have run first.
		/// </summary>
		private string rewrittenQuery = null;
		/// <summary>
		/// Holds foreign-key name plus table pairs whose constraint row has been written. The NUL
		/// separator keeps pairs apart that would join to the same text, such as "a" with "bc" and
		/// "ab" with "c". InsertForeignKeys clears the set before each fill.
		/// </summary>
		private HashSet<string> insertedForeignKeyConstraints = new HashSet<string>();
		static MetaSchemaQuery()
		{
			MetaSchemaQuery.tablesTable = "asys_tables";
			MetaSchemaQuery.tableColumnsTable = "asys_tablecolumns";
			MetaSchemaQuery.constraintsTable = "asys_constraints";
			MetaSchemaQuery.constraintColumnsTable = "asys_constraintcolumns";
			MetaSchemaQuery.proceduresTable = "asys_procedures";
			MetaSchemaQuery.procedureParametersTable = "asys_procedureparameters";
			MetaSchemaQuery.foreignKeysTable = "asys_foreignkeys";
			// The order here is only the drop order used in ReadFromCache; table creation follows
			// CreateCacheTables instead.
			MetaSchemaQuery.MetaTableNames = new string[]{
				tablesTable,
				MetaSchemaQuery.tableColumnsTable,
				MetaSchemaQuery.proceduresTable,
				MetaSchemaQuery.procedureParametersTable,
				MetaSchemaQuery.constraintsTable,
				MetaSchemaQuery.constraintColumnsTable,
				MetaSchemaQuery.foreignKeysTable
			};
			SqlColumnDefinition[] array = new SqlColumnDefinition[3];
			array[0] = CreateColumnDefinition("Id", "VARCHAR", false, 200);
			array[1] = CreateColumnDefinition("ConstraintId", "VARCHAR", true, 200);
			array[2] = CreateColumnDefinition("ColumnId", "VARCHAR", true, 200);
			MetaSchemaQuery.constraintColumnsDefinition = array;
			SqlColumnDefinition[] array2 = new SqlColumnDefinition[4];
			array2[0] = CreateColumnDefinition("Id", "VARCHAR", true, 200);
			array2[1] = CreateColumnDefinition("TableName", "VARCHAR", true, 200);
			array2[2] = CreateColumnDefinition("ConstraintName", "VARCHAR", false, 200);
			array2[3] = CreateColumnDefinition("ConstraintType", "VARCHAR", false, 40);
			MetaSchemaQuery.constraintsDefinition = array2;
			SqlColumnDefinition[] array3 = new SqlColumnDefinition[10];
			array3[0] = CreateColumnDefinition("Id", "VARCHAR", true, 200);
			array3[1] = CreateColumnDefinition("ParentId", "VARCHAR", false, 200);
			array3[2] = CreateColumnDefinition("CatalogName", "VARCHAR", false, 200);
			array3[3] = CreateColumnDefinition("SchemaName", "VARCHAR", false, 200);
			array3[4] = CreateColumnDefinition("ProcedureName", "VARCHAR", false, 200);
			array3[5] = CreateColumnDefinition("ParameterName", "VARCHAR", false, 200);
			array3[6] = CreateColumnDefinition("Ordinal", "INTEGER", false, 200);
			array3[7] = CreateColumnDefinition("Direction", "VARCHAR", false, 10);
			array3[8] = CreateColumnDefinition("DataType", "VARCHAR", false, 200);
			array3[9] = CreateColumnDefinition("Scale", "INTEGER", false, 200);
			MetaSchemaQuery.procedureParametersDefinition = array3;
			SqlColumnDefinition[] array4 = new SqlColumnDefinition[5];
			array4[0] = CreateColumnDefinition("Id", "VARCHAR", true, 200);
			array4[1] = CreateColumnDefinition("CatalogName", "VARCHAR", false, 200);
			array4[2] = CreateColumnDefinition("SchemaName", "VARCHAR", false, 200);
			array4[3] = CreateColumnDefinition("ProcedureName", "VARCHAR", false, 200);
			array4[4] = CreateColumnDefinition("ProcedureType", "VARCHAR", false, 200);
			MetaSchemaQuery.proceduresDefinition = array4;
			SqlColumnDefinition[] array5 = new SqlColumnDefinition[11];
			array5[0] = CreateColumnDefinition("Id", "VARCHAR", true, 200);
			array5[1] = CreateColumnDefinition("ParentId", "VARCHAR", false, 200);
			array5[2] = CreateColumnDefinition("CatalogName", "VARCHAR", false, 200);
			array5[3] = CreateColumnDefinition("SchemaName", "VARCHAR", false, 200);
			array5[4] = CreateColumnDefinition("ColumnName", "VARCHAR", false, 200);
			// A size of 0 leaves ColumnSize unset (see CreateColumnDefinition), so these INTEGER
			// columns are created without a size, while INTEGER columns defined with 200 get the
			// size "200".
			array5[5] = CreateColumnDefinition("Ordinal", "INTEGER", false, 0);
			array5[6] = CreateColumnDefinition("IsNullable", "INTEGER", false, 0);
			array5[7] = CreateColumnDefinition("DataType", "VARCHAR", false, 200);
			array5[8] = CreateColumnDefinition("IsDbGenerated", "INTEGER", false, 0);
			array5[9] = CreateColumnDefinition("IsOwnedByDB", "INTEGER", false, 0);
			array5[10] = CreateColumnDefinition("Scale", "INTEGER", false, 0);
			MetaSchemaQuery.tableColumnsDefinition = array5;
			SqlColumnDefinition[] array6 = new SqlColumnDefinition[5];
			array6[0] = CreateColumnDefinition("Id", "VARCHAR", true, 200);
			array6[1] = CreateColumnDefinition("TableName", "VARCHAR", false, 200);
			array6[2] = CreateColumnDefinition("TableType", "VARCHAR", false, 200);
			array6[3] = CreateColumnDefinition("CatalogName", "VARCHAR", false, 200);
			array6[4] = CreateColumnDefinition("SchemaName", "VARCHAR", false, 200);
			MetaSchemaQuery.tablesDefinition = array6;
			SqlColumnDefinition[] array7 = new SqlColumnDefinition[5];
			array7[0] = CreateColumnDefinition("Id", "VARCHAR", true, 200);
			array7[1] = CreateColumnDefinition("ToColumnId", "VARCHAR", true, 200);
			array7[2] = CreateColumnDefinition("FromColumnId", "VARCHAR", false, 200);
			array7[3] = CreateColumnDefinition("ConstraintId", "VARCHAR", false, 200);
			array7[4] = CreateColumnDefinition("Ordinal", "INTEGER", false, 200);
			MetaSchemaQuery.foreignKeysDefinition = array7;
		}
		/// <summary>
		/// The query is parsed twice: once here to reject anything without a SELECT, and again
		/// later from the rewritten text in the read methods.
		/// </summary>
		protected internal override void ApplyRewrites()
		{
			base.ApplyRewrites();
			string tSQLMetadataQuery = base.parser.GetMetaQuery().GetQuery();
			SqlParser sqlParser = SqlParser.Parse(tSQLMetadataQuery);
			// A query with no SELECT part fails here, with the original query text placed in the
			// message, before any transform is created.
			if (sqlParser.GetSelect() == null)
			{
				throw ErrorFactory.o("MetaQueryStatement", "The '{0}' is invalid meta query.", new object[]
				{
					base.parser.GetMetaQuery().GetQuery()
				});
			}
			// The same base.context.J().e() test decides the read path in ReadResult. When it
			// returns true, SysCatalogQueryBuilder rewrites the query and ReadFromCatalog reads
			// it; when it returns false, MetadataQueryResolver rewrites it and the cache tables
			// answer it.
			if (this.queryTransform == null)
			{
				if (base.context.J().e())
				{
					this.queryTransform = new SysCatalogQueryBuilder(base.context);
				}
				else
				{
					this.queryTransform = new MetadataQueryResolver(base.context);
				}
			}
			// Overwritten on every call, so the latest rewrite is what the read methods see.
			this.rewrittenQuery = this.queryTransform.RewriteQuery(tSQLMetadataQuery);
		}
		protected internal override IResultSet ReadResult()
		{
			// flag is true when base.context.J().e() returns false, which selects the cache path.
			// The transform chosen in ApplyRewrites follows the same test, so the rewritten query
			// always matches the path that reads it.
			bool flag = !base.context.J().e();
			IResultSet result;
			if (flag)
			{
				IResultSet resultSet = this.ReadFromCache();
				result = resultSet;
			}
			else
			{
				IResultSet resultSet = this.ReadFromCatalog();
				result = resultSet;
			}
			return result;
		}
		/// <summary>
		/// Runs the rewritten query through a SqlMetadataSelect bound to this query's context and
		/// parameters, and touches no cache tables.
		/// </summary>
		private IResultSet ReadFromCatalog()
		{
			SqlParser sqlParser = SqlParser.Parse(this.rewrittenQuery);
			SqlMetadataSelect metadataSelect = new SqlMetadataSelect();
			metadataSelect.Attach(base.context);
			metadataSelect.parser = sqlParser;
			// A fetch size of 1 is handed to the metadata select; how it is used depends on that
			// class.
			metadataSelect.fetchSize = 1;
			IResultSet result = metadataSelect.ExecuteQuery2(base.parameters);
			return result;
		}
		/// <summary>
		/// Three outcomes: with a session, the cache is filled if needed and queried; with no
		/// session, an empty result with no columns is returned; on any exception, the cache tables
		/// are dropped, the session is disconnected and the error is rethrown.
		/// </summary>
		private IResultSet ReadFromCache()
		{
			// The session can be null, which skips the try body and leads to the empty result at
			// the end.
			ISqlDataSession session = base.context.DY().n().C();
			IResultSet result;
			try
			{
				if (session != null)
				{
					this.EnsureCache(session);
					// The statement is kept in base.statement and not closed here, because the
					// result set returned from it is still open for the caller.
					base.statement = session.CreateStatement(new SQLQuery(new SqlParser(this.rewrittenQuery, null, StatementType.SELECT), 1, null));
					IResultSet resultSet = session.ExecuteQuery(base.statement, base.parameters, 0);
					result = resultSet;
					return result;
				}
			}
			catch (System.Exception ex)
			{
				// Each cache table is dropped on its own, and any drop error is swallowed so that
				// one missing table does not stop the rest. With the tables gone, CacheExists
				// returns false on a later call and the cache is rebuilt from scratch.
				for (int i = 0; i < MetaSchemaQuery.MetaTableNames.Length; i++)
				{
					IDataStatement dataStatement = null;
					IResultSet resultSet = null;
					try
					{
						string sql = "DROP TABLE " + MetaSchemaQuery.BuildTableName(new SqlTable(MetaSchemaQuery.MetaTableNames[i]));
						dataStatement = session.CreateStatement(new SQLQuery(new SqlParser(sql, null, StatementType.DROP), 1));
						resultSet = session.ExecuteQuery(dataStatement, null, 0);
					}
					catch (System.Exception ex2)
					{
					}
					finally
					{
						if (resultSet != null)
						{
							resultSet.Close();
						}
						if (dataStatement != null)
						{
							dataStatement.Close();
						}
					}
				}
				// This runs only after the drops, since they use the same session; the original
				// exception is then passed on through ErrorMessages3.PassThrough.
				session.Disconnect();
				throw ErrorMessages3.PassThrough(ex);
			}
			// Reached only when no session was available: the result has zero columns and zero
			// rows.
			IResultSet result2 = new ResultSetChain(base.context, null).WithRowsOf(new ColumnInfo[0], new GrowList<ValueList>()).GetResultSet();
			return result2;
		}
		/// <summary>
		/// The cache is filled only when CacheExists returns false. Fill order is tables (two
		/// lists), then procedures, then foreign keys, and the tables must be created before any
		/// insert. Nothing here checks whether a fill stopped partway; an exception propagates to
		/// ReadFromCache, which drops all tables.
		/// </summary>
		private void EnsureCache(ISqlDataSession session)
		{
			bool flag = this.CacheExists(session);
			if (!flag)
			{
				// CreateTable drops any table that already exists, so all seven tables start empty
				// even if some survived an earlier partial fill.
				this.CreateCacheTables(session);
				ParseOptions2 parseOptions = new ParseOptions2();
				parseOptions.AllowEmpty = false;
				parseOptions.TrimValues = base.context.Ag(DbOptions.ExpandCatalogSchemas, true);
				parseOptions.StrictMode = base.context.Ag(DbOptions.SortTables, true);
				TableInfo[] tables = base.context.p(null, null, null, parseOptions);
				// The PseudoColumns connection property is read once and passed to every
				// FilterColumns call, for both table lists.
				string connectionProperty = base.context.GetConnectionProperty("PseudoColumns");
				for (int i = 0; i < tables.Length; i++)
				{
					string tableName = tables[i].GetTableName();
					string catalogName = tables[i].GetCatalogName();
					string schemaName = tables[i].GetSchemaName();
					string tableType = tables[i].GetTableType();
					ValidationOptions validationOptions = new ValidationOptions();
					validationOptions.RequireValue = true;
					validationOptions.CheckRange = false;
					validationOptions.AllowNull = true;
					validationOptions.WarnOnly = base.context.AR("ShowAPICallColumn", false);
					// Each table's columns are fetched by catalog, schema and name with these
					// validation options, then filtered by FilterColumns before any row is
					// written.
					ColumnInfoCollection columns = new ColumnInfoCollection(base.context.e(catalogName, schemaName, tableName, validationOptions)).FilterColumns(tableName, false, connectionProperty);
					this.InsertTable(session, catalogName, schemaName, tableName, tableType, columns);
				}
				ParseOptions2 parseOptions2 = new ParseOptions2();
				parseOptions2.AllowEmpty = false;
				parseOptions2.TrimValues = base.context.Ag(DbOptions.ExpandCatalogSchemas, true);
				parseOptions2.StrictMode = base.context.Ag(DbOptions.SortTables, true);
				// A second table list, from context.b, is read with the same options and written
				// the same way as the first. Nothing here removes a table that appears in both
				// lists.
				TableInfo[] secondaryTables = base.context.b(null, null, null, parseOptions2);
				for (int i = 0; i < secondaryTables.Length; i++)
				{
					string tableName = secondaryTables[i].GetTableName();
					string catalogName = secondaryTables[i].GetCatalogName();
					string schemaName = secondaryTables[i].GetSchemaName();
					string tableType = secondaryTables[i].GetTableType();
					ValidationOptions validationOptions = new ValidationOptions();
					validationOptions.RequireValue = true;
					validationOptions.CheckRange = false;
					validationOptions.AllowNull = true;
					validationOptions.WarnOnly = base.context.AR("ShowAPICallColumn", false);
					ColumnInfoCollection columns2 = new ColumnInfoCollection(base.context.e(catalogName, schemaName, tableName, validationOptions)).FilterColumns(tableName, false, connectionProperty);
					this.InsertTable(session, catalogName, schemaName, tableName, tableType, columns2);
				}
				// Each listed procedure has its parameters fetched by catalog, schema and name,
				// and one procedure row plus its parameter rows are written.
				SpInfoList procedures = base.context.d(null, null, null);
				for (int i = 0; i < procedures.T(); i++)
				{
					string procedureName = procedures.GetProcedureNameAt(i);
					string procedureCatalog = procedures.GetCatalogNameAt(i);
					string procedureSchema = procedures.GetSchemaNameAt(i);
					SpParameterInfoList procedureParameters = base.context.U(procedureCatalog, procedureSchema, procedureName);
					this.InsertProcedure(session, procedureCatalog, procedureSchema, procedureName, procedureParameters);
				}
				// Foreign keys come last and are read with their own query against sys_keycolumns
				// rather than from the rows written above.
				this.InsertForeignKeys(session);
			}
		}
		/// <summary>
		/// Only the tables and table-columns tables are checked. If both exist, the cache counts as
		/// present even when the other five are missing, and EnsureCache writes nothing.
		/// </summary>
		private bool CacheExists(ISqlDataSession session)
		{
			return TableHelper.TableExists(session, new SqlTable(MetaSchemaQuery.tablesTable)) && TableHelper.TableExists(session, new SqlTable(MetaSchemaQuery.tableColumnsTable));
		}
		/// <summary>
		/// Creates all seven tables in this order, dropping any existing copy first; each table's
		/// columns and key flags come from its static definition array.
		/// </summary>
		private void CreateCacheTables(ISqlDataSession session)
		{
			this.CreateTable(session, this.GetTable(MetaSchemaQuery.tablesTable), MetaSchemaQuery.tablesDefinition);
			this.CreateTable(session, this.GetTable(MetaSchemaQuery.tableColumnsTable), MetaSchemaQuery.tableColumnsDefinition);
			this.CreateTable(session, this.GetTable(MetaSchemaQuery.proceduresTable), MetaSchemaQuery.proceduresDefinition);
			this.CreateTable(session, this.GetTable(MetaSchemaQuery.procedureParametersTable), MetaSchemaQuery.procedureParametersDefinition);
			this.CreateTable(session, this.GetTable(MetaSchemaQuery.constraintsTable), MetaSchemaQuery.constraintsDefinition);
			this.CreateTable(session, this.GetTable(MetaSchemaQuery.constraintColumnsTable), MetaSchemaQuery.constraintColumnsDefinition);
			this.CreateTable(session, this.GetTable(MetaSchemaQuery.foreignKeysTable), MetaSchemaQuery.foreignKeysDefinition);
		}
		/// <summary>
		/// Drop then create, so existing rows in the table are discarded. The CREATE TABLE text is
		/// generated by SqlBuilder from the column definitions and run through Execute.
		/// </summary>
		private void CreateTable(ISqlDataSession session, SqlTable sqlTable, SqlColumnDefinition[] columnDefinitions)
		{
			if (TableHelper.TableExists(session, sqlTable))
			{
				this.Execute(session, "DROP TABLE " + MetaSchemaQuery.BuildTableName(sqlTable), null);
			}
			SqlCreateTableStatement sqlCreateTableStatement = new SqlCreateTableStatement(null);
			sqlCreateTableStatement.SetTable(sqlTable);
			SqlCollection<SqlColumnDefinition> sqlCollection = new SqlCollection<SqlColumnDefinition>();
			for (int i = 0; i < columnDefinitions.Length; i++)
			{
				sqlCollection.Add(columnDefinitions[i]);
			}
			sqlCreateTableStatement.SetColumnDefinition(sqlCollection);
			SqlBuilder sqlBuilder = SqlBuilder.CreateBuilder();
			sqlBuilder.SetStatement(sqlCreateTableStatement);
			this.Execute(session, sqlBuilder.Build(), null);
		}
		/// <summary>
		/// The table row is written first, then one row per column, then primary-key constraint
		/// rows for key columns; every row refers to the same catalog, schema and table path.
		/// </summary>
		private void InsertTable(ISqlDataSession session, string catalogName, string schemaName, string tableName, string tableType, ColumnInfoCollection columns)
		{
			this.InsertTableRow(session, catalogName, schemaName, tableName, tableType);
			for (int i = 0; i < columns.Count(); i++)
			{
				this.InsertColumn(session, tableName, columns, i);
			}
			this.InsertPrimaryKeys(session, tableName, columns);
		}
		/// <summary>
		/// Each key column gets its own constraint named from the literal pieces "pk_", catalog,
		/// "_", schema, "_", table, "_", column. For example, a table with key columns A and B
		/// yields two PRIMARY KEY constraints, one for each column, not one two-column constraint.
		/// </summary>
		private void InsertPrimaryKeys(ISqlDataSession session, string tableName, ColumnInfoCollection columns)
		{
			SqlTextBuilder builder = new SqlTextBuilder();
			for (int i = 0; i < columns.Count(); i++)
			{
				if (columns.IsKeyAt(i))
				{
					// The INSERT text is rebuilt for each key column, although it depends only on
					// the constraints definition.
					string commandText = MetaSchemaQuery.BuildInsert(this.GetTable(MetaSchemaQuery.constraintsTable), MetaSchemaQuery.CreateInsertColumns(MetaSchemaQuery.constraintsDefinition));
					QueryParameterCollection queryParameterCollection = new QueryParameterCollection();
					builder.C(0);
					// The builder is created once outside the loop and given C(0) before each name
					// is assembled.
					builder.Ym("pk_").Ym(columns.CatalogNameAt(i)).Ym("_").Ym(columns.SchemaNameAt(i)).Ym("_").Ym(columns.TableNameAt(i)).Ym("_").Ym(columns.ColumnNameAt(i));
					string constraintName = builder.ToString();
					queryParameterCollection.Add(new QueryParameter("p0", 16, constraintName));
					queryParameterCollection.Add(new QueryParameter("p1", 16, MetaSchemaQuery.JoinBracketed(new string[]
					{
						columns.CatalogNameAt(i),
						columns.SchemaNameAt(i),
						columns.TableNameAt(i)
					})));
					// The constraint name is used as both the row Id (p0) and ConstraintName (p2);
					// p1 is the bracketed catalog, schema and table path.
					queryParameterCollection.Add(new QueryParameter("p2", 16, constraintName));
					queryParameterCollection.Add(new QueryParameter("p3", 16, "PRIMARY KEY"));
					this.Execute(session, commandText, queryParameterCollection);
					queryParameterCollection.Clear();
					// The collection is cleared and reused for the constraint-columns row, whose
					// Id and ConstraintId both hold the constraint name and whose ColumnId is the
					// same four-part path that InsertColumn writes as the column Id.
					commandText = MetaSchemaQuery.BuildInsert(this.GetTable(MetaSchemaQuery.constraintColumnsTable), MetaSchemaQuery.CreateInsertColumns(MetaSchemaQuery.constraintColumnsDefinition));
					queryParameterCollection.Add(new QueryParameter("p0", 16, constraintName));
					queryParameterCollection.Add(new QueryParameter("p1", 16, constraintName));
					queryParameterCollection.Add(new QueryParameter("p2", 16, MetaSchemaQuery.JoinBracketed(new string[]
					{
						columns.CatalogNameAt(i),
						columns.SchemaNameAt(i),
						columns.TableNameAt(i),
						columns.ColumnNameAt(i)
					})));
					this.Execute(session, commandText, queryParameterCollection);
				}
			}
		}
		/// <summary>
		/// Writes one row into the table-columns table. The Id is the bracketed catalog, schema,
		/// table and column path, and ParentId is the three-part path used as the table row's Id,
		/// which is how a column row links to its table row.
		/// </summary>
		private void InsertColumn(ISqlDataSession session, string tableName, ColumnInfoCollection columns, int index)
		{
			string commandText = MetaSchemaQuery.BuildInsert(this.GetTable(MetaSchemaQuery.tableColumnsTable), MetaSchemaQuery.CreateInsertColumns(MetaSchemaQuery.tableColumnsDefinition));
			int dataType = columns.DataTypeAt(index);
			QueryParameterCollection queryParameterCollection = new QueryParameterCollection();
			queryParameterCollection.Add(new QueryParameter("p0", 16, MetaSchemaQuery.JoinBracketed(new string[]
			{
				columns.CatalogNameAt(index),
				columns.SchemaNameAt(index),
				columns.TableNameAt(index),
				columns.ColumnNameAt(index)
			})));
			queryParameterCollection.Add(new QueryParameter("p1", 16, MetaSchemaQuery.JoinBracketed(new string[]
			{
				columns.CatalogNameAt(index),
				columns.SchemaNameAt(index),
				columns.TableNameAt(index)
			})));
			queryParameterCollection.Add(new QueryParameter("p2", 16, columns.CatalogNameAt(index)));
			queryParameterCollection.Add(new QueryParameter("p3", 16, columns.SchemaNameAt(index)));
			queryParameterCollection.Add(new QueryParameter("p4", 16, columns.ColumnNameAt(index)));
			queryParameterCollection.Add(new QueryParameter("p5", 11, columns.OrdinalAt(index)));
			queryParameterCollection.Add(new QueryParameter("p6", 11, columns.IsNullableAt(index)));
			// Type codes that GetTypeName does not list are stored as "varchar".
			queryParameterCollection.Add(new QueryParameter("p7", 16, MetaSchemaQuery.GetTypeName(columns.DataTypeAt(index), "varchar")));
			// The IsDbGenerated column holds 1 in the sense of true when the column is either
			// read-only or database-generated, so a read-only, non-generated column is also
			// flagged here.
			queryParameterCollection.Add(new QueryParameter("p8", 11, MetaSchemaQuery.IsReadonlyOrGenerated(index, columns)));
			queryParameterCollection.Add(new QueryParameter("p9", 11, columns.IsOwnedByDbAt(index)));
			queryParameterCollection.Add(new QueryParameter("p10", 11, SqlSchemaHelper.GetTypeScale(dataType)));
			this.Execute(session, commandText, queryParameterCollection);
		}
		/// <summary>
		/// The bracketed three-part path is the row Id; InsertColumn uses the same path as ParentId
		/// for this table's columns.
		/// </summary>
		private void InsertTableRow(ISqlDataSession session, string catalogName, string schemaName, string tableName, string tableType)
		{
			string commandText = MetaSchemaQuery.BuildInsert(this.GetTable(MetaSchemaQuery.tablesTable), MetaSchemaQuery.CreateInsertColumns(MetaSchemaQuery.tablesDefinition));
			QueryParameterCollection queryParameterCollection = new QueryParameterCollection();
			string value = MetaSchemaQuery.JoinBracketed(new string[]
			{
				catalogName,
				schemaName,
				tableName
			});
			queryParameterCollection.Add(new QueryParameter("p0", 16, value));
			queryParameterCollection.Add(new QueryParameter("p1", 16, tableName));
			queryParameterCollection.Add(new QueryParameter("p2", 16, tableType));
			queryParameterCollection.Add(new QueryParameter("p3", 16, catalogName));
			queryParameterCollection.Add(new QueryParameter("p4", 16, schemaName));
			this.Execute(session, commandText, queryParameterCollection);
		}
		/// <summary>
		/// Parameters are deduplicated by upper-cased RemoveItem value before any parameter row is
		/// written. For a repeated key, the first index is kept unless the stored entry has param
		/// type 1 and the new one does not, in which case the newer index replaces it. For example,
		/// types 1 then 2 keep the second entry, while 2 then 1 keep the first.
		/// </summary>
		public void InsertProcedure(ISqlDataSession session, string catalogName, string schemaName, string procedureName, SpParameterInfoList parameterList)
		{
			this.InsertProcedureRow(session, catalogName, schemaName, procedureName, "PROCEDURE");
			System.Collections.Generic.Dictionary<string, int> dictionary = new System.Collections.Generic.Dictionary<string, int>();
			for (int i = 0; i < parameterList.T(); i++)
			{
				// Upper-casing makes keys that differ only in letter case count as duplicates.
				string key = parameterList.RemoveItem(i).ToUpper();
				if (!dictionary.ContainsKey(key))
				{
					dictionary.Add(key, i);
				}
				else
				{
					int num = parameterList.GetParamTypeAt(dictionary[key]);
					int num2 = parameterList.GetParamTypeAt(i);
					// flag2 is false only when the stored entry's type is 1 and the new entry's
					// type is not 1.
					bool flag2 = num != 1 || num2 == 1;
					if (!flag2)
					{
						dictionary[key] = i;
					}
				}
			}
			// Exactly one row is written per distinct key; the order of writes follows the
			// dictionary's enumeration of its keys.
			foreach (string key2 in dictionary.Keys)
			{
				int index = dictionary[key2];
				this.InsertProcedureParameter(session, procedureName, parameterList, index);
			}
		}
		/// <summary>
		/// Writes one row into the procedure-parameters table, with ParentId set to the same
		/// bracketed catalog, schema and procedure path that InsertProcedureRow uses as the
		/// procedure's Id.
		/// </summary>
		private void InsertProcedureParameter(ISqlDataSession session, string procedureName, SpParameterInfoList parameterList, int index)
		{
			string commandText = MetaSchemaQuery.BuildInsert(this.GetTable(MetaSchemaQuery.procedureParametersTable), MetaSchemaQuery.CreateInsertColumns(MetaSchemaQuery.procedureParametersDefinition));
			QueryParameterCollection queryParameterCollection = new QueryParameterCollection();
			queryParameterCollection.Add(new QueryParameter("p0", 16, parameterList.RemoveItem(index)));
			queryParameterCollection.Add(new QueryParameter("p1", 16, MetaSchemaQuery.JoinBracketed(new string[]
			{
				parameterList.GetCatalogNameAt(index),
				parameterList.GetSchemaNameAt(index),
				parameterList.GetProcedureNameAt(index)
			})));
			queryParameterCollection.Add(new QueryParameter("p2", 16, parameterList.GetCatalogNameAt(index)));
			queryParameterCollection.Add(new QueryParameter("p3", 16, parameterList.GetSchemaNameAt(index)));
			queryParameterCollection.Add(new QueryParameter("p4", 16, parameterList.GetProcedureNameAt(index)));
			queryParameterCollection.Add(new QueryParameter("p5", 16, parameterList.GetParameterNameAt(index)));
			// The ordinal is converted to its string form before being passed with type code 11.
			queryParameterCollection.Add(new QueryParameter("p6", 11, string.Concat(parameterList.GetOrdinalAt(index))));
			// Param type 1 is written as "IN"; every other type is written as "INOUT".
			queryParameterCollection.Add(new QueryParameter("p7", 16, (parameterList.GetParamTypeAt(index) == 1) ? "IN" : "INOUT"));
			string text = parameterList.GetDataTypeNameAt(index);
			int num = parameterList.GetDataTypeAt(index);
			queryParameterCollection.Add(new QueryParameter("p8", 16, text));
			queryParameterCollection.Add(new QueryParameter("p9", 11, SqlSchemaHelper.GetTypeScale(num)));
			this.Execute(session, commandText, queryParameterCollection);
		}
		private void InsertProcedureRow(ISqlDataSession session, string catalogName, string schemaName, string procedureName, string procedureType)
		{
			string commandText = MetaSchemaQuery.BuildInsert(this.GetTable(MetaSchemaQuery.proceduresTable), MetaSchemaQuery.CreateInsertColumns(MetaSchemaQuery.proceduresDefinition));
			QueryParameterCollection queryParameterCollection = new QueryParameterCollection();
			string value = MetaSchemaQuery.JoinBracketed(new string[]
			{
				catalogName,
				schemaName,
				procedureName
			});
			queryParameterCollection.Add(new QueryParameter("p0", 16, value));
			queryParameterCollection.Add(new QueryParameter("p1", 16, catalogName));
			queryParameterCollection.Add(new QueryParameter("p2", 16, schemaName));
			queryParameterCollection.Add(new QueryParameter("p3", 16, procedureName));
			queryParameterCollection.Add(new QueryParameter("p4", 16, procedureType));
			this.Execute(session, commandText, queryParameterCollection);
		}
		/// <summary>
		/// One row each is added to the foreign-keys, constraints and constraint-columns tables for
		/// a single key column. Multi-column keys add the constraint row only for their first
		/// column.
		/// </summary>
		private void InsertForeignKey(ISqlDataSession session, string foreignKeyName, string catalogName, string schemaName, string tableName, string columnName, string referencedCatalogName, string referencedSchemaName, string referencedTableName, string referencedColumnName, int ordinal)
		{
			// The foreign-key row's Id and ConstraintId both hold the key name; ToColumnId is the
			// referenced column's bracketed path and FromColumnId the referencing column's path.
			string commandText = MetaSchemaQuery.BuildInsert(this.GetTable(MetaSchemaQuery.foreignKeysTable), MetaSchemaQuery.CreateInsertColumns(MetaSchemaQuery.foreignKeysDefinition));
			QueryParameterCollection queryParameterCollection = new QueryParameterCollection();
			queryParameterCollection.Add(new QueryParameter("p0", 16, foreignKeyName));
			queryParameterCollection.Add(new QueryParameter("p1", 16, MetaSchemaQuery.JoinBracketed(new string[]
			{
				referencedCatalogName,
				referencedSchemaName,
				referencedTableName,
				referencedColumnName
			})));
			queryParameterCollection.Add(new QueryParameter("p2", 16, MetaSchemaQuery.JoinBracketed(new string[]
			{
				catalogName,
				schemaName,
				tableName,
				columnName
			})));
			queryParameterCollection.Add(new QueryParameter("p3", 16, foreignKeyName));
			queryParameterCollection.Add(new QueryParameter("p4", 11, ordinal));
			this.Execute(session, commandText, queryParameterCollection);
			// A fresh collection is created, so when the constraint row is skipped, the collection
			// stays empty until it is filled for the constraint-columns row.
			commandText = MetaSchemaQuery.BuildInsert(this.GetTable(MetaSchemaQuery.constraintsTable), MetaSchemaQuery.CreateInsertColumns(MetaSchemaQuery.constraintsDefinition));
			queryParameterCollection = new QueryParameterCollection();
			string constraintTable = MetaSchemaQuery.JoinBracketed(new string[]
			{
				catalogName,
				schemaName,
				tableName
			});
			// HashSet.Add returns false for a name and table pair already seen during this fill,
			// which stops a second constraint row for the same key on the same table.
			if (this.insertedForeignKeyConstraints.Add(foreignKeyName + "\u0000" + constraintTable))
			{
				queryParameterCollection.Add(new QueryParameter("p0", 16, foreignKeyName));
				queryParameterCollection.Add(new QueryParameter("p1", 16, constraintTable));
				queryParameterCollection.Add(new QueryParameter("p2", 16, foreignKeyName));
				queryParameterCollection.Add(new QueryParameter("p3", 16, "FOREIGN KEY"));
				this.Execute(session, commandText, queryParameterCollection);
			}
			// Unlike the constraint row, the constraint-columns row is written for every key
			// column, so a key with two columns gets two rows here under one constraint.
			queryParameterCollection.Clear();
			commandText = MetaSchemaQuery.BuildInsert(this.GetTable(MetaSchemaQuery.constraintColumnsTable), MetaSchemaQuery.CreateInsertColumns(MetaSchemaQuery.constraintColumnsDefinition));
			queryParameterCollection.Add(new QueryParameter("p0", 16, foreignKeyName));
			queryParameterCollection.Add(new QueryParameter("p1", 16, foreignKeyName));
			queryParameterCollection.Add(new QueryParameter("p2", 16, MetaSchemaQuery.JoinBracketed(new string[]
			{
				catalogName,
				schemaName,
				tableName,
				columnName
			})));
			this.Execute(session, commandText, queryParameterCollection);
		}
		/// <summary>
		/// Reads every foreign-key column row from sys_keycolumns and writes each one through
		/// InsertForeignKey. The result set is closed in finally even if an insert fails.
		/// </summary>
		private void InsertForeignKeys(ISqlDataSession session)
		{
			IResultSet resultSet = null;
			try
			{
				int foreignKeyNameIndex = -1;
				int catalogIndex = -1;
				int schemaIndex = -1;
				int tableIndex = -1;
				int columnIndex = -1;
				int referencedCatalogIndex = -1;
				int referencedSchemaIndex = -1;
				int referencedTableIndex = -1;
				int referencedColumnIndex = -1;
				// Clearing here limits the constraint deduplication to this one fill.
				this.insertedForeignKeyConstraints.Clear();
				resultSet = this.RunQuery("SELECT * FROM sys_keycolumns WHERE IsForeignKey=true", new QueryParameterCollection());
				ColumnInfo[] metadata = resultSet.GetMetadata();
				// The result columns are found by name, so their position in the query result does
				// not matter. Any name not matched stays at -1, and the value for that name is
				// passed as null.
				bool hasMetadata = metadata != null;
				if (hasMetadata)
				{
					for (int i = 0; i < metadata.Length; i++)
					{
						ColumnInfo columnInfo = metadata[i];
						if (StringUtil.sx("CatalogName", columnInfo.GetColumnName()))
						{
							catalogIndex = i;
							continue;
						}
						if (StringUtil.sx("SchemaName", columnInfo.GetColumnName()))
						{
							schemaIndex = i;
							continue;
						}
						if (StringUtil.sx("TableName", columnInfo.GetColumnName()))
						{
							tableIndex = i;
							continue;
						}
						if (StringUtil.sx("ColumnName", columnInfo.GetColumnName()))
						{
							columnIndex = i;
							continue;
						}
						if (StringUtil.sx("ReferencedCatalogName", columnInfo.GetColumnName()))
						{
							referencedCatalogIndex = i;
							continue;
						}
						if (StringUtil.sx("ReferencedSchemaName", columnInfo.GetColumnName()))
						{
							referencedSchemaIndex = i;
							continue;
						}
						if (StringUtil.sx("ReferencedTableName", columnInfo.GetColumnName()))
						{
							referencedTableIndex = i;
							continue;
						}
						if (StringUtil.sx("ReferencedColumnName", columnInfo.GetColumnName()))
						{
							referencedColumnIndex = i;
							continue;
						}
						if (StringUtil.sx("ForeignKeyName", columnInfo.GetColumnName()))
						{
							foreignKeyNameIndex = i;
							continue;
						}
					}
				}
				// The ordinal counts every row read from the result, starting at 0 and not reset
				// between keys. For example, with a two-column key followed by a one-column key,
				// the rows get 0, 1 and 2.
				int ordinal = 0;
				while (resultSet.Next())
				{
					string foreignKeyName = null;
					string catalogName = null;
					string schemaName = null;
					string tableName = null;
					string columnName = null;
					string referencedCatalogName = null;
					string referencedSchemaName = null;
					string referencedTableName = null;
					string referencedColumnName = null;
					// Values that are not strings also become null because of the "as string"
					// cast.
					if (foreignKeyNameIndex != -1)
					{
						foreignKeyName = (resultSet.GetValue(foreignKeyNameIndex) as string);
					}
					if (catalogIndex != -1)
					{
						catalogName = (resultSet.GetValue(catalogIndex) as string);
					}
					if (schemaIndex != -1)
					{
						schemaName = (resultSet.GetValue(schemaIndex) as string);
					}
					if (tableIndex != -1)
					{
						tableName = (resultSet.GetValue(tableIndex) as string);
					}
					if (columnIndex != -1)
					{
						columnName = (resultSet.GetValue(columnIndex) as string);
					}
					if (referencedCatalogIndex != -1)
					{
						referencedCatalogName = (resultSet.GetValue(referencedCatalogIndex) as string);
					}
					if (referencedSchemaIndex != -1)
					{
						referencedSchemaName = (resultSet.GetValue(referencedSchemaIndex) as string);
					}
					if (referencedTableIndex != -1)
					{
						referencedTableName = (resultSet.GetValue(referencedTableIndex) as string);
					}
					if (referencedColumnIndex != -1)
					{
						referencedColumnName = (resultSet.GetValue(referencedColumnIndex) as string);
					}
					// The post-increment passes the current count and advances it for the next
					// row.
					this.InsertForeignKey(session, foreignKeyName, catalogName, schemaName, tableName, columnName, referencedCatalogName, referencedSchemaName, referencedTableName, referencedColumnName, ordinal++);
				}
			}
			finally
			{
				if (resultSet != null)
				{
					resultSet.Close();
				}
			}
		}
		/// <summary>
		/// Runs one statement and discards any result. The result set and the statement are both
		/// closed whether or not execution fails, and any exception still propagates to the caller.
		/// </summary>
		private void Execute(ISqlDataSession session, string sql, QueryParameterCollection queryParameters)
		{
			IDataStatement dataStatement = null;
			IResultSet resultSet = null;
			try
			{
				dataStatement = session.CreateStatement(new SQLQuery(SqlParser.Parse(sql), 1));
				resultSet = session.ExecuteQuery(dataStatement, queryParameters, 0);
			}
			finally
			{
				if (resultSet != null)
				{
					resultSet.Close();
				}
				if (dataStatement != null)
				{
					dataStatement.Close();
				}
			}
		}
		/// <summary>
		/// Runs the query through a command created by CommandFactory on this query's context
		/// rather than through the cache session; the caller must close the returned result set.
		/// </summary>
		private IResultSet RunQuery(string sql, QueryParameterCollection queryParameters)
		{
			CommandFactory factory = new CommandFactory();
			DataQueryBase query = factory.CreateCommand(base.context, 1, sql);
			IResultSet result = query.ExecuteQuery2(queryParameters);
			return result;
		}
		private SqlTable GetTable(string tableName)
		{
			SqlTable result = new SqlTable(tableName);
			return result;
		}
		/// <summary>
		/// Each part for which StringUtil.Xh returns false goes into the builder between "[" and
		/// "]" strings; parts for which it returns true are left out entirely. The builder's text
		/// is returned, and these paths serve as Ids and link keys across the cache tables.
		/// </summary>
		private static string JoinBracketed(string[] parts)
		{
			SqlTextBuilder builder = new SqlTextBuilder();
			for (int i = 0; i < parts.Length; i++)
			{
				bool flag = StringUtil.Xh(parts[i]);
				if (!flag)
				{
					builder.Ym("[").Ym(parts[i]).Ym("]");
				}
			}
			string result = builder.ToString();
			return result;
		}
		/// <summary>
		/// Returns true when the column is database-generated or read-only, and false only when it
		/// is neither.
		/// </summary>
		private static bool IsReadonlyOrGenerated(int index, ColumnInfoCollection columns)
		{
			bool flag = columns.IsReadonlyAt(index);
			bool flag2 = columns.IsDbGeneratedAt(index);
			bool result;
			if (flag2)
			{
				result = true;
			}
			else
			{
				if (flag)
				{
					result = true;
				}
				else
				{
					result = false;
				}
			}
			return result;
		}
		/// <summary>
		/// Creates the shared builder on first use and reuses it to render table names for DROP
		/// TABLE statements.
		/// </summary>
		private static string BuildTableName(SqlTable sqlTable)
		{
			if (MetaSchemaQuery.sharedBuilder == null)
			{
				MetaSchemaQuery.sharedBuilder = SqlBuilder.CreateBuilder();
			}
			string result = MetaSchemaQuery.sharedBuilder.BuildTable(sqlTable);
			return result;
		}
		/// <summary>
		/// A columnSize of 0 leaves ColumnSize unset; any other size is stored as text, for example
		/// 200 becomes "200".
		/// </summary>
		private static SqlColumnDefinition CreateColumnDefinition(string columnName, string dataType, bool isKey, int columnSize)
		{
			SqlColumnDefinition sqlColumnDefinition = new SqlColumnDefinition();
			sqlColumnDefinition.ColumnName = columnName;
			sqlColumnDefinition.DataType = dataType;
			sqlColumnDefinition.IsKey = isKey;
			if (columnSize != 0)
			{
				sqlColumnDefinition.ColumnSize = string.Concat(columnSize);
			}
			return sqlColumnDefinition;
		}
		private static SqlCollection<SqlColumn> CreateInsertColumns(SqlColumnDefinition[] sqlColumnDefinitions)
		{
			SqlCollection<SqlColumn> sqlCollection = new SqlCollection<SqlColumn>();
			for (int i = 0; i < sqlColumnDefinitions.Length; i++)
			{
				// Only the column name is taken from each definition; type, size and key flag play
				// no part in the INSERT.
				SqlColumn item = new SqlGeneralColumn(sqlColumnDefinitions[i].ColumnName, new SqlValueExpression("@p" + i));
				sqlCollection.Add(item);
			}
			return sqlCollection;
		}
		/// <summary>
		/// Builds the INSERT text from the table and column list; the values are supplied later as
		/// parameters when Execute runs the statement.
		/// </summary>
		private static string BuildInsert(SqlTable sqlTable, SqlCollection<SqlColumn> sqlColumns)
		{
			SqlInsertStatement sqlInsertStatement = new SqlInsertStatement(null);
			sqlInsertStatement.SetTable(sqlTable);
			sqlInsertStatement.SetColumns(sqlColumns);
			SqlBuilder sqlBuilder = SqlBuilder.CreateBuilder();
			sqlBuilder.SetStatement(sqlInsertStatement);
			string result = sqlBuilder.Build();
			return result;
		}
		/// <summary>
		/// Maps a listed type code to a type name and returns defaultName for any other code. For
		/// example, 11 gives "int", 16 gives "varchar", and 4, which has no case, gives
		/// defaultName.
		/// </summary>
		private static string GetTypeName(int dataType, string defaultName)
		{
			string result;
			switch (dataType)
			{
			case 12:
				result = "bigint";
				break;
			case 1:
				result = "binary";
				break;
			case 3:
				result = "bool";
				break;
			case 2:
				result = "tinyint";
				break;
			case 5:
				result = "date";
				break;
			case 7:
				result = "decimal";
				break;
			case 8:
				result = "real";
				break;
			case 11:
				result = "int";
				break;
			case 15:
				result = "float";
				break;
			case 10:
				result = "smallint";
				break;
			case 17:
				result = "time";
				break;
			case 6:
				result = "datetime";
				break;
			case 16:
				result = "varchar";
				break;
			case 9:
				result = "uuid";
				break;
			default:
				result = defaultName;
				break;
			}
			return result;
		}
	}
}
