/*
 * Routes a data provider's transaction control, metadata discovery, DDL and queries to named
 * script files, and falls back to a chained NextAccess. Each script counts as present if it exists
 * in the connection's script directory or if the dialect reports it. Metadata methods combine
 * script and NextAccess results in different ways. Catalogs and schemas merge both sources.
 * Tables, columns and procedure parameters take the script result alone when the script is
 * present. Procedures append NextAccess results after script rows. The generatingSchemaFiles flag
 * and the shared GenerateSchemaFilesOption bracket schema-file generation, which GetColumns
 * ("OnUse") and Connect ("OnStart") trigger.
 */
using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace SqlFunctions
{

	/// <summary>
	/// Data access layer in which each operation first looks for its script. Most operations call
	/// NextAccess only when that script is missing. Catalogs, schemas, procedures and the connect
	/// and disconnect calls also consult NextAccess when the script is present.
	/// </summary>
	internal class ScriptedConnection : DataAccessBase3
	{
		/// <summary>
		/// Lazily built column attribute names shared by all instances. EnsureColumnAttributeNames
		/// fills it, and BuildColumnInfos hands it to NameCollector.
		/// </summary>
		private static string[] columnAttributeNames;
		/// <summary>
		/// True only while GetColumns or Connect is generating schema files. A nested call that
		/// sees it set skips generation, and a finally block clears it again.
		/// </summary>
		private bool generatingSchemaFiles = false;

		/// <summary>
		/// The connection is cast to IDataSession for the base class, so any object that does not
		/// implement that interface throws InvalidCastException here.
		/// </summary>
		public ScriptedConnection(EvdeFen.Sql.IDataConnection connection, EvdeFen.Sql.IDataAccess dataAccess) : base((IDataSession) connection, dataAccess)
		{
		}
	
		/// <summary>
		/// Runs sys_transaction.rsd with Verb GETAUTOCOMMIT and parses the "autocommit" column of
		/// the first row, passing true as the fallback. The method returns true when the script
		/// yields no rows or when neither the script nor NextAccess exists. NextAccess is asked
		/// only when the script is absent.
		/// </summary>
		public override bool GetAutoCommit()
		{
			string scriptName = "sys_transaction.rsd";
			// The script path is built from the script directory even when only the dialect
			// supplies the script. The same path is handed to ExecuteStatement in either case.
			if (StringUtil.Exists(StringUtil.CombinePath(Connection.GetScriptDirectory(), scriptName)) || GetDialect().HasScript(scriptName))
			{
				ColumnCollection inputs = new ColumnCollection();
				inputs.Set("Verb", "GETAUTOCOMMIT");
				string scriptPath = StringUtil.CombinePath(Connection.GetScriptDirectory(), scriptName);
				RecordList<IValueNode> rows = ExecuteStatement(null, null, null, 0, scriptPath, inputs, 0, AccessMode.USE_CLONE_FILE);
				if (rows != null && rows.CountItems() > 0)
				{
					return StringUtil.ToBoolean(rows.GetAt(0).GetValue("autocommit"), true);
				}
			}
			else if (NextAccess != null)
			{
				return NextAccess.GetAutoCommit();
			}
			return true;
		}
		/// <summary>
		/// Sends Verb SETAUTOCOMMIT with AutoCommit as the literal string "true" or "false". With
		/// neither a script nor NextAccess the call does nothing.
		/// </summary>
		public override void SetAutoCommit(bool autoCommit)
		{
			string scriptName = "sys_transaction.rsd";
			if (StringUtil.Exists(StringUtil.CombinePath(Connection.GetScriptDirectory(), scriptName)) || GetDialect().HasScript(scriptName))
			{
				ColumnCollection inputs = new ColumnCollection();
				inputs.Set("Verb", "SETAUTOCOMMIT");
				// The script receives text, not a bool, so the flag is spelled out as a string.
				inputs.Set("AutoCommit", autoCommit ? "true" : "false");
				string scriptPath = StringUtil.CombinePath(Connection.GetScriptDirectory(), scriptName);
				ExecuteStatement(null, null, null, 0, scriptPath, inputs, 0, AccessMode.USE_CLONE_FILE);
			}
			else if (NextAccess != null)
			{
				NextAccess.SetAutoCommit(autoCommit);
			}
		}
		/// <summary>
		/// Starts a transaction through the BEGIN verb of the same sys_transaction.rsd script, or
		/// through NextAccess when that script is absent. With neither present, nothing happens.
		/// </summary>
		public override void BeginTransaction()
		{
			string scriptName = "sys_transaction.rsd";
			if (StringUtil.Exists(StringUtil.CombinePath(Connection.GetScriptDirectory(), scriptName)) || GetDialect().HasScript(scriptName))
			{
				ColumnCollection inputs = new ColumnCollection();
				inputs.Set("Verb", "BEGIN");
				string scriptPath = StringUtil.CombinePath(Connection.GetScriptDirectory(), scriptName);
				ExecuteStatement(null, null, null, 0, scriptPath, inputs, 0, AccessMode.USE_CLONE_FILE);
			}
			else if (NextAccess != null)
			{
				NextAccess.BeginTransaction();
			}
		}
		/// <summary>
		/// Commits through the COMMIT verb, following the same script-then-NextAccess order as
		/// BeginTransaction.
		/// </summary>
		public override void CommitTransaction()
		{
			string scriptName = "sys_transaction.rsd";
			if (StringUtil.Exists(StringUtil.CombinePath(Connection.GetScriptDirectory(), scriptName)) || GetDialect().HasScript(scriptName))
			{
				ColumnCollection inputs = new ColumnCollection();
				inputs.Set("Verb", "COMMIT");
				string scriptPath = StringUtil.CombinePath(Connection.GetScriptDirectory(), scriptName);
				ExecuteStatement(null, null, null, 0, scriptPath, inputs, 0, AccessMode.USE_CLONE_FILE);
			}
			else if (NextAccess != null)
			{
				NextAccess.CommitTransaction();
			}
		}
		/// <summary>
		/// Rolls back through the ROLLBACK verb, following the same script-then-NextAccess order.
		/// </summary>
		public override void RollbackTransaction()
		{
			string scriptName = "sys_transaction.rsd";
			if (StringUtil.Exists(StringUtil.CombinePath(Connection.GetScriptDirectory(), scriptName)) || GetDialect().HasScript(scriptName))
			{
				ColumnCollection inputs = new ColumnCollection();
				inputs.Set("Verb", "ROLLBACK");
				string scriptPath = StringUtil.CombinePath(Connection.GetScriptDirectory(), scriptName);
				ExecuteStatement(null, null, null, 0, scriptPath, inputs, 0, AccessMode.USE_CLONE_FILE);
			}
			else if (NextAccess != null)
			{
				NextAccess.RollbackTransaction();
			}
		}
		/// <summary>
		/// Never consults a script, unlike the setter. Without NextAccess the method returns -1.
		/// </summary>
		public override int GetIsolationLevel()
		{
			if (NextAccess != null)
			{
				return NextAccess.GetIsolationLevel();
			}
			// SetIsolationLevel maps -1 to REPEATABLE READ, so passing this value back to the
			// setter sends REPEATABLE READ to the script.
			return -1;
		}
		/// <summary>
		/// Translates the numeric level into the level name the script expects. The numeric value
		/// is checked only when the script exists. Without the script, any value goes to NextAccess
		/// unchanged.
		/// </summary>
		public override void SetIsolationLevel(int isolationLevel)
		{
			string scriptName = "sys_transaction.rsd";
			if (StringUtil.Exists(StringUtil.CombinePath(Connection.GetScriptDirectory(), scriptName)) || GetDialect().HasScript(scriptName))
			{
				ColumnCollection inputs = new ColumnCollection();
				inputs.Set("Verb", "SETISOLATIONLEVEL");
				switch (isolationLevel)
				{
					case 256:
						inputs.Set("IsolationLevel", "READ UNCOMMITTED");
						break;
					case 4096:
						inputs.Set("IsolationLevel", "READ COMMITTED");
						break;
					case 65536:
						inputs.Set("IsolationLevel", "REPEATABLE READ");
						break;
					case 1048576:
						inputs.Set("IsolationLevel", "SERIALIZABLE");
						break;
					// -1 sends the same name as 65536.
					case -1:
						inputs.Set("IsolationLevel", "REPEATABLE READ");
						break;
					// Any value not listed throws before the script runs, so the script never
					// receives an unknown level.
					default:
						throw new LogException("ConnectionException", ErrorFactory.Format("Feature is not supported."));
				}
				string scriptPath = StringUtil.CombinePath(Connection.GetScriptDirectory(), scriptName);
				ExecuteStatement(null, null, null, 0, scriptPath, inputs, 0, AccessMode.USE_CLONE_FILE);
			}
			else if (NextAccess != null)
			{
				NextAccess.SetIsolationLevel(isolationLevel);
			}
		}
		/// <summary>
		/// Deliberately empty. Reset is neither forwarded to NextAccess nor sent to a script.
		/// </summary>
		public override void Reset()
		{
		}
		/// <summary>
		/// NextAccess catalogs come first, and script rows are appended after them with no
		/// duplicate removal. When the script is missing, the method throws, and any catalogs from
		/// NextAccess are discarded.
		/// </summary>
		public override EvdeFen.Sql.CatalogInfo[] GetCatalogs()
		{
			RecordList<EvdeFen.Sql.CatalogInfo> catalogs = new RecordList<EvdeFen.Sql.CatalogInfo>();
			if (NextAccess != null)
			{
				EvdeFen.Sql.CatalogInfo[] nextCatalogs = NextAccess.GetCatalogs();
				if (nextCatalogs != null)
				{
					foreach (EvdeFen.Sql.CatalogInfo catalog in nextCatalogs)
					{
						catalogs.Add(catalog);
					}
				}
			}
			string scriptName = "sys_catalogs.rsd";
			if (StringUtil.Exists(StringUtil.CombinePath(Connection.GetScriptDirectory(), scriptName)) || GetDialect().HasScript(scriptName))
			{
				string scriptPath = StringUtil.CombinePath(Connection.GetScriptDirectory(), scriptName);
				// No inputs are passed, so the script lists every catalog it knows.
				RecordList<IValueNode> rows = ExecuteStatement(null, null, null, 0, scriptPath, null, 0, AccessMode.USE_CLONE_IF_CACHED);
				if (rows != null)
				{
					NameCollector collector = new NameCollector(null);
					for (ItemEnumerator<IValueNode> rowEnumerator = rows.CreateEnumerator(); rowEnumerator.MoveNext();)
					{
						IValueNode row = rowEnumerator.get_Current();
						string catalogName = row.GetValue("BaseCatalogName");
						RecordList<string> otherAttributes = collector.CollectNames(row);
						// Each script row becomes a CatalogInfo named by its BaseCatalogName
						// column, along with whatever names the collector returns for the row.
						catalogs.Add(new EvdeFen.Sql.CatalogInfo(catalogName, otherAttributes));
					}
				}
			}
			else
			{
				throw ErrorFactory.Create("ConnectionException", "Invalid object name '{0}'.", scriptName);
			}
			return catalogs.ToTypedArray(typeof(EvdeFen.Sql.CatalogInfo));
		}
		/// <summary>
		/// Same merge order as GetCatalogs: NextAccess schemas first, then script rows, and a throw
		/// when the script is missing. A null catalog leaves CatalogName unset, so the script is
		/// not filtered by catalog.
		/// </summary>
		public override EvdeFen.Sql.SchemaInfo[] GetSchemas(string catalog)
		{
			var schemas = new RecordList<EvdeFen.Sql.SchemaInfo>();
			if (NextAccess != null)
			{
				EvdeFen.Sql.SchemaInfo[] nextSchemas = NextAccess.GetSchemas(catalog);
				if (nextSchemas != null)
				{
					foreach (EvdeFen.Sql.SchemaInfo schema in nextSchemas)
					{
						schemas.Add(schema);
					}
				}
			}
			string scriptName = "sys_schemas.rsd";
			if (StringUtil.Exists(StringUtil.CombinePath(Connection.GetScriptDirectory(), scriptName)) || GetDialect().HasScript(scriptName))
			{
				string scriptPath = StringUtil.CombinePath(Connection.GetScriptDirectory(), scriptName);
				ColumnCollection inputs = new ColumnCollection();
				if (catalog != null)
				{
					inputs.Set("CatalogName", catalog);
				}
				RecordList<IValueNode> rows = ExecuteStatement(null, null, null, 0, scriptPath, inputs, 0, AccessMode.USE_CLONE_IF_CACHED);
				if (rows != null)
				{
					for (ItemEnumerator<IValueNode> rowEnumerator = rows.CreateEnumerator(); rowEnumerator.MoveNext();)
					{
						IValueNode row = rowEnumerator.get_Current();
						// Extra attributes here come from GetExtraAttributes as name/value pairs,
						// not from a NameCollector as in the other metadata methods.
						RecordList<string> otherAttributes = GetExtraAttributes(row);
						schemas.Add(new EvdeFen.Sql.SchemaInfo(row.GetValue("BaseCatalogName"), row.GetValue("BaseSchemaName"), otherAttributes));
					}
				}
			}
			else
			{
				throw ErrorFactory.Create("ConnectionException", "Invalid object name '{0}'.", scriptName);
			}
			return schemas.ToTypedArray(typeof(EvdeFen.Sql.SchemaInfo));
		}
		/// <summary>
		/// GetTableInfos returns null only when sys_tables.rsd is missing. An empty array from an
		/// existing script is returned as is, and NextAccess is not asked. With neither source, the
		/// result is an empty array, never null.
		/// </summary>
		public override EvdeFen.Sql.TableInfo[] GetTables(string catalog, string schema, string table, string[] tableTypes)
		{
			EvdeFen.Sql.TableInfo[] tables = GetTableInfos(catalog, schema, table, tableTypes);
			if (tables != null)
			{
				return tables;
			}
			if (NextAccess != null)
			{
				return NextAccess.GetTables(catalog, schema, table, tableTypes);
			}
			return new EvdeFen.Sql.TableInfo[0];
		}
		/// <summary>
		/// Columns come from sys_tablecolumns.rsd, or from NextAccess when that script is missing.
		/// Schema files may then be generated for the tables involved, but only when
		/// GenerateSchemaFiles is "OnUse" (any case) and _ignore_generateschemafiles is false. The
		/// return value is never null.
		/// </summary>
		public override EvdeFen.Sql.ColumnInfo[] GetColumns(string catalog, string schema, string table)
		{
			EvdeFen.Sql.ColumnInfo[] columns = GetTableColumns(catalog, schema, table);
			if (null == columns && NextAccess != null)
			{
				columns = NextAccess.GetColumns(catalog, schema, table);
			}
			if (!generatingSchemaFiles)
			{
				// Release runs only if Acquire succeeded. If Acquire throws, the finally block
				// still clears generatingSchemaFiles but does not release.
				bool acquired = false;
				try
				{
					generatingSchemaFiles = true;
					string generateSchemaFiles = Connection.GetConnectionProperty("GenerateSchemaFiles");
					bool ignoreGenerateSchemaFiles = Connection.GetBoolProperty("_ignore_generateschemafiles", false);
					if (StringUtil.EqualsIgnoreCase("OnUse", generateSchemaFiles) && !ignoreGenerateSchemaFiles)
					{
						DataAccessBase3.GenerateSchemaFilesOption.Acquire();
						acquired = true;
						// With no table named, one schema file is requested per run of consecutive
						// columns that share catalog, schema and table. For columns of tables A,
						// A, B, A, CreateSchemaFile runs three times, for A, B and A, so the list
						// must be grouped by table to avoid repeats.
						if (table == null)
						{
							string lastCatalog = null;
							string lastSchema = null;
							string lastTable = null;
							// A null column list from both sources becomes an empty array, so the
							// loop simply runs zero times.
							EvdeFen.Sql.ColumnInfo[] allColumns = columns ?? new EvdeFen.Sql.ColumnInfo[0];
							foreach (EvdeFen.Sql.ColumnInfo column in allColumns)
							{
								// A change in any of the three name parts counts as a new table,
								// so equal table names in different schemas still each get a file.
								if (!StringUtil.AreEqual(lastTable, column.GetTableName()) || !StringUtil.AreEqual(lastSchema, column.GetSchemaName()) || !StringUtil.AreEqual(lastCatalog, column.GetCatalogName()))
								{
									CreateSchemaFile(column.GetCatalogName(), column.GetSchemaName(), column.GetTableName());
									lastCatalog = column.GetCatalogName();
									lastSchema = column.GetSchemaName();
									lastTable = column.GetTableName();
								}
							}
						}
						else
						{
							// With a table named, the method does not check whether any columns
							// were found before it requests that table's schema file.
							CreateSchemaFile(catalog, schema, table);
						}
					}
				}
				finally
				{
					if (acquired)
					{
						DataAccessBase3.GenerateSchemaFilesOption.Release();
					}
					generatingSchemaFiles = false;
				}
			}
			if (columns != null)
			{
				return columns;
			}
			return new EvdeFen.Sql.ColumnInfo[0];
		}
		/// <summary>
		/// Foreign keys come only from NextAccess. No script is consulted, and the result is null
		/// rather than an empty array when NextAccess is absent.
		/// </summary>
		public override EvdeFen.Sql.ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int keyType)
		{
			EvdeFen.Sql.ForeignKeyInfo[] foreignKeys = null;
      if (NextAccess != null) {
        foreignKeys = NextAccess.GetForeignKeys(catalog, schema, table, keyType);
      }

      return foreignKeys;
    }

    /// <summary>
    /// Builds one IndexInfo per script row from sys_indexes.rsd, where each row describes one
    /// column of one index. Only the non-null name filters are passed to the script. Unlike the
    /// other lookups, a missing script throws EvdeFenProviderException, and NextAccess is never
    /// consulted.
    /// </summary>
    public override EvdeFen.Sql.IndexInfo[] GetIndexes(string catalog, string schema, string table)
    {
      RecordList<EvdeFen.Sql.IndexInfo> indexes = new RecordList<EvdeFen.Sql.IndexInfo>();
      string scriptName = "sys_indexes.rsd";

      if (StringUtil.Exists(StringUtil.CombinePath(Connection.GetScriptDirectory(), scriptName)) || GetDialect().HasScript(scriptName))
      {
        string scriptPath = StringUtil.CombinePath(Connection.GetScriptDirectory(), scriptName);
        RecordList<IValueNode> rows = null;
        ColumnCollection inputs = new ColumnCollection();

        if (catalog != null)
        {
          inputs.Set("CatalogName", catalog);
        }

        if (schema != null)
        {
          inputs.Set("SchemaName", schema);
        }

        if (table != null)
        {
          inputs.Set("TableName", table);
        }

        try
        {
          rows = ExecuteStatement(null, null, null, 0, scriptPath, inputs, 0, AccessMode.USE_CLONE_FILE);
        }
        catch (LogException error)
        {
          bool caseSensitive = Connection.GetBoolOption(DbOptions.CaseSensitive, false);

          if (caseSensitive && StringUtil.AreEqual("404", error.GetSource()))
          {
            string source = error.GetSource();
            string message = error.GetBaseMessage() + "\r\nHint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case.";

            throw ErrorFactory.Wrap(source, message, error, ProviderConfig.DataSourceName);
          }

          throw;
        }

        // These options decide whether row-level catalog and schema names override the
        // connection's defaults.
        bool multipleSchemas = Connection.IsOptionSet(DbOptions.SupportsMultipleSchemas);
        bool multipleCatalogs = Connection.IsOptionSet(DbOptions.SupportsMultipleCatalogs);

        TypedHashtable<string, int> ordinals = new TypedHashtable<string, int>();
        int ordinal = 0;

        for (ItemEnumerator<IValueNode> rowEnumerator = rows.CreateEnumerator(); rowEnumerator.MoveNext();)
        {
          IValueNode row = rowEnumerator.get_Current();
          // Each row starts from the connection's catalog and schema, and row values replace them
          // only when the relevant option allows. The schema needs SupportsMultipleSchemas. The
          // catalog needs either option.
          string catalogName = Connection.GetCatalogName();
          string schemaName = Connection.GetSchemaName();

          if (multipleSchemas || multipleCatalogs)
          {
            if (row.GetValue("BaseCatalogName") != null)
            {
              catalogName = row.GetValue("BaseCatalogName");
            }

            if (multipleSchemas && row.GetValue("BaseSchemaName") != null)
            {
              schemaName = row.GetValue("BaseSchemaName");
            }
          }

          // The table parameter is reassigned from the row, so a later row with no TableName
          // inherits the previous row's table, not the caller's argument.
          if (row.GetValue("TableName") != null)
          {
            table = row.GetValue("TableName");
          }

          string columnName = row.GetValue("ColumnName");
          string indexName = row.GetValue("IndexName");
          // IndexType falls back to 3 and the two flags fall back to false when the row lacks them
          // or they do not parse.
          int indexType = StringUtil.ToInt(row.GetValue("IndexType"), 3);
          bool isKey = StringUtil.ToBoolean(row.GetValue("IsKey"), false);
          bool isUnique = StringUtil.ToBoolean(row.GetValue("IsUnique"), false);

          // A row with no index name gets one derived from its column. Column "Id" gives
          // "Id_Index", so unnamed rows for different columns land in separate indexes.
          if (StringUtil.IsNullOrEmpty(indexName))
          {
            indexName = columnName + "_Index";
          }

          // The ordinal counts a column's position inside its table's index. Rows idx1/colA,
          // idx1/colB, idx2/colC of one table give ordinals 0, 1 and 0.
          string ordinalKey = catalogName + "\u0001" + schemaName + "\u0001" + table + "\u0001" + indexName;
          if (ordinals.ContainsKey(ordinalKey))
          {
            ordinal = ordinals.GetItem(ordinalKey) + 1;
          }
          else
          {
            ordinal = 0;
          }

          ordinals.Put(ordinalKey, ordinal);
          // Every index column is recorded with sort direction "A", and the catalog and schema
          // pass through the default-name helpers first.
          indexes.Add(new EvdeFen.Sql.IndexInfo(GetCatalogOrDefault(catalogName), this.GetSchemaOrDefault(schemaName), table, indexName, columnName, isUnique, isKey, indexType, "A", ordinal, null));
        }
      }
      else
      {
        throw new EvdeFenProviderException("Get_indexes is not supported.");
      }

      return indexes.ToTypedArray(typeof(EvdeFen.Sql.IndexInfo));
    }

    /// <summary>
    /// Lists procedures from sys_sps.rsd and then appends all NextAccess procedures without
    /// removing duplicates. A missing script does not throw. In that case only NextAccess results
    /// are returned, or an empty array.
    /// </summary>
    public override EvdeFen.Sql.SpInfo[] GetProcedures(string catalog, string schema, string procedure)
    {
      RecordList<EvdeFen.Sql.SpInfo> procedures = new RecordList<EvdeFen.Sql.SpInfo>();
      string scriptName = "sys_sps.rsd";

      if (StringUtil.Exists(StringUtil.CombinePath(Connection.GetScriptDirectory(), scriptName)) || GetDialect().HasScript(scriptName))
      {
        string scriptPath = StringUtil.CombinePath(Connection.GetScriptDirectory(), scriptName);
        RecordList<IValueNode> rows = null;
        ColumnCollection inputs = new ColumnCollection();

        if (catalog != null)
        {
          inputs.Set("CatalogName", catalog);
        }

        if (schema != null)
        {
          inputs.Set("SchemaName", schema);
        }

        if (procedure != null)
        {
          inputs.Set("ProcedureName", procedure);
        }

        try
        {
          rows = ExecuteStatement(null, null, null, 0, scriptPath, inputs, 0, AccessMode.USE_CLONE_FILE);
        }
        catch (LogException error)
        {
          bool caseSensitive = Connection.GetBoolOption(DbOptions.CaseSensitive, false);

          if (caseSensitive && StringUtil.AreEqual("404", error.GetSource()))
          {
            string source = error.GetSource();
            string message = error.GetBaseMessage() + "\r\nHint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case.";

            throw ErrorFactory.Wrap(source, message, error, ProviderConfig.DataSourceName);
          }

          throw;
        }

        NameCollector collector = new NameCollector(null);

        for (ItemEnumerator<IValueNode> rowEnumerator = rows.CreateEnumerator(); rowEnumerator.MoveNext();)
        {
          IValueNode row = rowEnumerator.get_Current();
          string catalogName = row.GetValue("BaseCatalogName");
          string schemaName = row.GetValue("BaseSchemaName");
          string procedureName = row.GetValue("ProcedureName");
          string procedureType = row.GetValue("ProcedureType");

          // Rows without a type are reported as "PROCEDURE".
          if (StringUtil.IsNullOrEmpty(procedureType))
          {
            procedureType = "PROCEDURE";
          }

          string description = row.GetValue("Description");
          // A null on either side counts as a match. Calling with catalog "Sales" keeps rows whose
          // BaseCatalogName is null, and rows from any catalog are kept when the caller passes
          // null.
          bool catalogMatches = catalog == null || catalogName == null || StringUtil2.NamesMatch(catalog, catalogName);
          bool schemaMatches = schema == null || schemaName == null || StringUtil2.NamesMatch(schema, schemaName);

          if (catalogMatches && schemaMatches)
          {
            RecordList<string> otherAttributes = collector.CollectNames(row);
            procedures.Add(new EvdeFen.Sql.SpInfo(GetCatalogOrDefault(catalogName), this.GetSchemaOrDefault(schemaName), procedureName, procedureType, description, otherAttributes));
          }
        }
      }

      if (NextAccess != null)
      {
        EvdeFen.Sql.SpInfo[] nextProcedures = NextAccess.GetProcedures(catalog, schema, procedure);

        if (nextProcedures != null)
        {
          foreach (EvdeFen.Sql.SpInfo nextProcedure in nextProcedures)
          {
            procedures.Add(nextProcedure);
          }
        }
      }

      return procedures.ToTypedArray(typeof(EvdeFen.Sql.SpInfo));
    }

    /// <summary>
    /// Parameters come from sys_spparams.rsd alone when it exists, even if it returns no rows.
    /// NextAccess is consulted only when the script is missing. Name filters are passed to the
    /// script only when they are non-null.
    /// </summary>
    public override EvdeFen.Sql.SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure)
    {
      string scriptName = "sys_spparams.rsd";

      if (StringUtil.Exists(StringUtil.CombinePath(Connection.GetScriptDirectory(), scriptName)) || GetDialect().HasScript(scriptName))
      {
        ColumnCollection inputs = new ColumnCollection();
        IValueNode options = OptionsFactory.Create();

        options.SetValue("description", "Stored procedure listing from sys script.");

        string scriptPath = StringUtil.CombinePath(Connection.GetScriptDirectory(), scriptName);

        if (procedure != null)
        {
          inputs.Set("ProcedureName", procedure);
        }

        if (catalog != null)
        {
          inputs.Set("CatalogName", catalog);
        }

        if (schema != null)
        {
          inputs.Set("SchemaName", schema);
        }

        RecordList<IValueNode> rows = null;

        try
        {
          rows = ExecuteStatement(null, null, null, 0, scriptPath, inputs, 0, AccessMode.USE_CLONE_FILE);
        }
        catch (LogException error)
        {
          bool caseSensitive = Connection.GetBoolOption(DbOptions.CaseSensitive, false);

          if (caseSensitive && StringUtil.AreEqual("404", error.GetSource()))
          {
            string source = error.GetSource();
            string message = error.GetBaseMessage() + "\r\nHint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case.";

            throw ErrorFactory.Wrap(source, message, error, ProviderConfig.DataSourceName);
          }

          throw;
        }

        // The ordinal runs across every row and is not reset per procedure. Two parameters of P1
        // followed by one of P2 get 0, 1 and 2.
        int ordinal = 0;
        RecordList<EvdeFen.Sql.SpParameterInfo> parameters = new RecordList<EvdeFen.Sql.SpParameterInfo>();
        NameCollector collector = new NameCollector(null);

        for (ItemEnumerator<IValueNode> rowEnumerator = rows.CreateEnumerator(); rowEnumerator.MoveNext();)
        {
          IValueNode row = rowEnumerator.get_Current();
          string catalogName = row.GetValue("BaseCatalogName");
          string schemaName = row.GetValue("BaseSchemaName");
          string procedureName = row.GetValue("ProcedureName");

          // Rows without a procedure name are skipped before the ordinal is advanced, so they
          // leave no gap in the numbering.
          if (StringUtil.IsNullOrEmpty(procedureName))
          {
            continue;
          }

          string parameterName = row.GetValue("ParameterName");
          string direction = row.GetValue("Direction");
          string dataTypeName = row.GetValue("DataTypeName");
          string columnSize = row.GetValue("ColumnSize");

          // A missing ColumnSize is passed on as "2000".
          if (StringUtil.IsNullOrEmpty(columnSize))
          {
            columnSize = "2000";
          }

          string numericScale = row.GetValue("NumericScale");
          string description = row.GetValue("Description");
          bool isRequired = StringUtil.ToBoolean(row.GetValue("IsRequired"), false);
          RecordList<string> otherAttributes = collector.CollectNames(row);

          parameters.Add(SqlSchemaHelper.CreateSpParameterInfo(GetCatalogOrDefault(catalogName), this.GetSchemaOrDefault(schemaName), procedureName, parameterName, direction, isRequired, dataTypeName, columnSize, numericScale, description, ordinal++, otherAttributes));
        }

        return parameters.ToTypedArray(typeof(EvdeFen.Sql.SpParameterInfo));
      }

      if (NextAccess != null)
      {
        return NextAccess.GetProcedureParameters(catalog, schema, procedure);
      }

      return new EvdeFen.Sql.SpParameterInfo[0];
    }

    /// <summary>
    /// Parameters are bound first unless flag two is set. CREATE, DROP and ALTER statements then go
    /// to their own handlers. Every other statement runs through sys_data.rsd when it is a plain
    /// select, or through sys_call.rsd otherwise. A null result from any branch, such as a DDL
    /// handler that finds no sys_tables.rsd, hands the whole statement to NextAccess.
    /// </summary>
    public override EvdeFen.Sql.IResultSet ExecuteQuery(EvdeFen.Sql.IDataStatement statement, EvdeFen.Sql.QueryParameterCollection parameters, int flags)
    {
      EvdeFen.Sql.IResultSet result = null;
      EvdeFen.Sql.SQLQuery query = statement.GetQuery();
      EvdeFen.Sql.SqlParser parser = query.GetQuery();

      if (ConnectionModeFlags.HasFlagTwo(flags) == false)
      {
        DataConnectionHelper.BindStatementParameters(parser, parameters, Connection.GetSourceDateTimeFormats());
      }

      if (parser.GetCreateTable() != null)
      {
        result = ExecuteCreateTable(query);
      }
      else if (parser.GetDrop() != null)
      {
        result = ExecuteDropTable(query);
      }
      else if (parser.GetAlterTable() != null)
      {
        result = ExecuteAlterTable(query);
      }
      else
      {
        int commandType = query.GetCommandType();
        // Deleted-table names are stripped back to the base table name, so the script receives the
        // underlying table.
        string tableName = DataAccessBase3.ResolveTableName(parser, commandType);

        if (EvdeFen.Sql.SqlUtilities.IsDeletedTable(tableName))
        {
          tableName = SqlSchemaHelper.StripInternalTableSuffix(tableName);
        }

        // Only command type 1 that is not a stored procedure counts as a select. Unlike the
        // metadata methods, this branch does not check that the chosen script exists.
        bool isSelect = commandType == 1 && parser.IsStoredProcedure() == false;
        string scriptPath;

        if (isSelect)
        {
          scriptPath = StringUtil.CombinePath(Connection.GetScriptDirectory(), "sys_data.rsd");
        }
        else
        {
          scriptPath = StringUtil.CombinePath(Connection.GetScriptDirectory(), "sys_call.rsd");
        }

        ColumnCollection inputs;

        // Inputs are chosen in priority order. A callable query gets an empty set. Command type 4
        // or a stored procedure gets inputs from BuildQueryParameters. A connection with
        // RequiresInputArgs gets them from SqlParameterBinder. Anything else gets an empty set.
        if (DataConnectionHelper.IsCallableQuery(Connection, query))
        {
          inputs = new ColumnCollection();
        }
        else if (query.GetCommandType() == 4 || parser.IsStoredProcedure())
        {
          inputs = BuildQueryParameters(query, parameters);
        }
        else if (Connection.GetBoolOption(DbOptions.RequiresInputArgs, false))
        {
          inputs = new SqlParameterBinder(Connection).BuildParameters(query, parameters);
        }
        else
        {
          inputs = new ColumnCollection();
        }

        // Only the two builder branches can yield something other than a newly created collection.
        // When inputs exist, the resolved table name is always added under "Table".
        if (inputs != null)
        {
          inputs.Set("Table", tableName);
        }

        result = base.CreateResultSet(statement, query, parameters, flags, scriptPath, inputs);
      }

      if (result == null && NextAccess != null)
      {
        result = NextAccess.ExecuteQuery(statement, parameters, flags);
      }

      return result;
    }

    /// <summary>
    /// NextAccess is tested first, and any exception it raises propagates before the local checks
    /// run. The connection can then be tested in two ways. A configured TestConnectionOp type is
    /// instantiated and run through a script context. Otherwise sys_connect.rsd runs. With neither
    /// available, the method throws error "600" even if NextAccess passed.
    /// </summary>
    public override void TestConnection()
    {
      if (NextAccess != null)
      {
        NextAccess.TestConnection();
      }

      Type testOperationType = (Type)Connection.GetDbOptionValue(DbOptions.TestConnectionOp);
      ITextSource testOperation = (testOperationType == null) ? null : (ITextSource)StringUtil.CreateInstance(testOperationType);

      if (testOperation != null)
      {
        IScriptContext context = GetMetadataBuilder().CreateScriptContext(null, null);
        context.CallOperation(testOperation);
        return;
      }

      string scriptName = "sys_connect.rsd";

      if (StringUtil.Exists(StringUtil.CombinePath(Connection.GetScriptDirectory(), scriptName)) || GetDialect().HasScript(scriptName))
      {
        string scriptPath = StringUtil.CombinePath(Connection.GetScriptDirectory(), scriptName);
        ExecuteStatement(null, null, null, 0, scriptPath, null, 0, AccessMode.USE_CLONE_IF_CACHED);
        return;
      }

      throw ErrorFactory.Create("600", "This provider does not support testing connections.");
    }

    /// <summary>
    /// NextAccess connects first. When connection pooling is on, sys_connect.rsd runs if it is
    /// present. With GenerateSchemaFiles set to "OnStart" (any case), schema files are then
    /// generated for every table and view under the shared option lock, guarded by the same flag as
    /// GetColumns.
    /// </summary>
    public override void Connect()
    {
      if (NextAccess != null)
      {
        NextAccess.Connect();
      }

      if (Connection.IsOptionSet(DbOptions.UseConnectionPooling))
      {
        string scriptName = "sys_connect.rsd";

        if (StringUtil.Exists(StringUtil.CombinePath(Connection.GetScriptDirectory(), scriptName)) || GetDialect().HasScript(scriptName))
        {
          string scriptPath = StringUtil.CombinePath(Connection.GetScriptDirectory(), scriptName);
          ExecuteStatement(null, null, null, 0, scriptPath, null, 0, AccessMode.USE_CLONE_IF_CACHED);
        }
      }

      if (!generatingSchemaFiles)
      {
        bool acquired = false;

        try
        {
          generatingSchemaFiles = true;
          string generateSchemaFiles = Connection.GetConnectionProperty("GenerateSchemaFiles");
          bool ignoreGenerateSchemaFiles = Connection.GetBoolProperty("_ignore_generateschemafiles", false);

          if (StringUtil.EqualsIgnoreCase("OnStart", generateSchemaFiles) && !ignoreGenerateSchemaFiles)
          {
            DataAccessBase3.GenerateSchemaFilesOption.Acquire();
            acquired = true;
            GenerateSchemaFiles(null, null);
          }
        }
        finally
        {
          if (acquired)
          {
            DataAccessBase3.GenerateSchemaFilesOption.Release();
          }

          generatingSchemaFiles = false;
        }
      }
    }

    /// <summary>
    /// NextAccess disconnects first, outside the try, so its failures propagate. Any failure of
    /// sys_disconnect.rsd is only logged, which makes the script step unable to abort the
    /// disconnect.
    /// </summary>
    public override void Disconnect()
    {
      if (NextAccess != null)
      {
        NextAccess.Disconnect();
      }

      try
      {
        string scriptName = "sys_disconnect.rsd";

        if (StringUtil.Exists(StringUtil.CombinePath(Connection.GetScriptDirectory(), scriptName)) || GetDialect().HasScript(scriptName))
        {
          string scriptPath = StringUtil.CombinePath(Connection.GetScriptDirectory(), scriptName);
          ColumnCollection inputs = new ColumnCollection();
          ExecuteStatement(null, null, null, 0, scriptPath, inputs, 0, AccessMode.NO_CLONE_FILE);
        }
      }
      catch (Exception ex)
      {
        Connection.WriteLog(ExceptionFormatter.GetDetails(ex), 0, "INFO", "Connec");
      }
    }

    /// <summary>
    /// Overrides only to pass everything to the base implementation unchanged.
    /// </summary>
    protected override EvdeFen.Sql.IResultSet CreateResultSet(EvdeFen.Sql.IDataStatement statement, EvdeFen.Sql.SQLQuery query, EvdeFen.Sql.QueryParameterCollection parameters, int flags, string scriptPath, ColumnCollection inputs)
    {
      return base.CreateResultSet(statement, query, parameters, flags, scriptPath, inputs);
    }

    /// <summary>
    /// Turns column-metadata rows into ColumnInfo objects. Visible columns are numbered first in
    /// row order. Hidden ones are kept only when includeHidden is true, and they are renumbered to
    /// follow the visible columns. Rows V1, H1, V2, H2 give V1=0, V2=1, H1=2 and H2=3.
    /// </summary>
    internal EvdeFen.Sql.ColumnInfo[] BuildColumnInfos(string tableName, RecordList<IValueNode> rows, bool includeHidden)
    {
      var visibleColumns = new RecordList<EvdeFen.Sql.ColumnInfo>();
      var hiddenColumns = new RecordList<EvdeFen.Sql.ColumnInfo>();
      int nextOrdinal = 0;
      bool multipleSchemas = Connection.IsOptionSet(DbOptions.SupportsMultipleSchemas);
      bool multipleCatalogs = Connection.IsOptionSet(DbOptions.SupportsMultipleCatalogs);
      bool normalizeSchema = Connection.GetBoolProperty("Normalizeschema", false);
      // Catalog and schema are declared outside the loop, so a value taken from one row carries
      // over to later rows that lack BaseCatalogName or BaseSchemaName.
      string catalogName = Connection.GetCatalogName();
      string schemaName = Connection.GetSchemaName();
      bool upperCaseNames = Connection.UsesUpperCaseNames();
      EnsureColumnAttributeNames();
      NameCollector collector = new NameCollector(columnAttributeNames);
      DataTypeMapper typeMapper = Connection.GetDataTypeMapper();
      int rowIndex = 0;

      while (rowIndex < rows.CountItems())
      {
        IValueNode row = rows.GetAt(rowIndex);
        string dataTypeName = row.GetValue("DataTypeName");
        // DataTypeName is preferred, and SystemDataType is used only when DataTypeName is empty.
        string typeName = StringUtil.IsNullOrEmpty(dataTypeName) ? row.GetValue("SystemDataType") : dataTypeName;
        string references = row.GetValue("References");
        bool isKey = StringUtil.ToBoolean(row.GetValue("IsKey"), false);
        bool isReadOnly = StringUtil.ToBoolean(row.GetValue("IsReadOnly"), false);
        bool isDbGenerated = StringUtil.ToBoolean(row.GetValue("IsDBGenerated"), false);
        bool isAutoIncrement = StringUtil.ToBoolean(row.GetValue("IsAutoIncrement"), false);
        string numericScale = row.GetValue("NumericScale");

        if (numericScale == null)
        {
          numericScale = row.GetValue("NumericScale");
        }

        // NumericScale falls back to decimal_digits and then scale. NumericPrecision falls back to
        // precision.
        if (numericScale == null)
        {
          numericScale = row.GetValue("decimal_digits");
        }

        if (numericScale == null)
        {
          numericScale = row.GetValue("scale");
        }

        string numericPrecision = row.GetValue("NumericPrecision");

        if (numericPrecision == null)
        {
          numericPrecision = row.GetValue("precision");
        }

        string filteredTypeName = this.FilterIgnoredTypes(typeName);
        EvdeFen.Sql.ResultDataType resultType;
        int dataType, columnSize, precision, scale;

        // When FilterIgnoredTypes returns null, the original type is still resolved, but only for
        // its size. The column is then reported with the fixed code 16, type name "string" and
        // zero precision and scale.
        if (filteredTypeName == null)
        {
          try
          {
            dataType = SqlSchemaHelper.GetDataTypeCode(typeName);
            resultType = typeMapper.ResolveDataType(dataType, row.GetValue("ColumnSize"), numericPrecision, numericScale);
          }
          catch (Exception ex)
          {
            // Any failure to resolve the type aborts the whole build as a LogException tagged
            // "DataTypeDescriptor".
            throw new LogException("DataTypeDescriptor", StringUtil.GetErrorMessage(ex), ex);
          }

          columnSize = resultType.ColumnSize;
          precision = 0;
          scale = 0;
          filteredTypeName = "string";
          dataType = 16;
        }
        else
        {
          dataType = SqlSchemaHelper.GetDataTypeCode(filteredTypeName);

          try
          {
            resultType = typeMapper.ResolveDataType(dataType, row.GetValue("ColumnSize"), numericPrecision, numericScale);
          }
          catch (Exception ex)
          {
            throw new LogException("DataTypeDescriptor", StringUtil.GetErrorMessage(ex), ex);
          }

          columnSize = resultType.ColumnSize;
          precision = resultType.Precision;
          scale = resultType.Scale;
        }

        string isNullableValue = row.GetValue("IsNullable");

        if (isNullableValue == null && row.GetValue("is_nullable") != null)
        {
          isNullableValue = row.GetValue("is_nullable");
        }

        // A missing IsNullable (or is_nullable) makes key columns non-nullable and all other
        // columns nullable.
        bool isNullable = StringUtil.ToBoolean(isNullableValue, !isKey);
        // IsOwnedByDB defaults to false for non-key columns and to the IsReadOnly value for key
        // columns.
        bool isOwnedByDb = StringUtil.ToBoolean(row.GetValue("IsOwnedByDB"), !isKey ? false : isReadOnly);
        bool isHidden = StringUtil.ToBoolean(row.GetValue("IsHidden"), false);

        // With the Normalizeschema property on, a row whose Normalized value is present and false
        // becomes hidden. An empty or unparseable value leaves the column visible.
        if (!isHidden && normalizeSchema)
        {
          string normalized = row.GetValue("Normalized");

          if (!StringUtil.IsNullOrEmpty(normalized) && !StringUtil.ToBoolean(normalized, true))
          {
            isHidden = true;
          }
        }

        if (includeHidden || !isHidden)
        {
          if (multipleSchemas || multipleCatalogs)
          {
            if (row.GetValue("BaseCatalogName") != null)
            {
              catalogName = row.GetValue("BaseCatalogName");
            }

            if (multipleSchemas && row.GetValue("BaseSchemaName") != null)
            {
              schemaName = row.GetValue("BaseSchemaName");
            }
          }

          // A row without TableName uses the tableName argument, which may itself be null.
          string columnTableName = row.GetValue("TableName");

          if (columnTableName == null)
          {
            columnTableName = tableName;
          }

          string columnName = row.GetValue("ColumnName");

          // Upper-casing applies to the carried-over catalog and schema as well, so their
          // upper-case form persists into later rows.
          if (upperCaseNames)
          {
            if (catalogName != null)
            {
              catalogName = catalogName.ToUpper();
            }

            if (schemaName != null)
            {
              schemaName = schemaName.ToUpper();
            }

            if (columnTableName != null)
            {
              columnTableName = columnTableName.ToUpper();
            }

            if (columnName != null)
            {
              columnName = columnName.ToUpper();
            }
          }

          int assignedOrdinal;

          // Only visible columns advance nextOrdinal. Hidden columns are built with ordinal 0 here
          // and receive their real position in the loop below.
          if (!isHidden)
          {
            assignedOrdinal = nextOrdinal;
            nextOrdinal = assignedOrdinal + 1;
          }
          else
          {
            assignedOrdinal = 0;
          }

          int ordinal = assignedOrdinal;
          int binaryEncoding = SqlSchemaHelper.GetBinaryEncoding(filteredTypeName);
          string description = row.GetValue("Description");
          RecordList<string> otherAttributes = collector.CollectNames(row);

          EvdeFen.Sql.ColumnInfo column;

          if (isHidden)
          {
            column = new EvdeFen.Sql.ColumnInfo(0, catalogName, schemaName, columnTableName, columnName, dataType, binaryEncoding, columnSize, precision, scale, isDbGenerated, isOwnedByDb, isHidden, isNullable, isReadOnly, isKey, isAutoIncrement, description, references, otherAttributes);
            hiddenColumns.Add(column);
          }
          else
          {
            column = new EvdeFen.Sql.ColumnInfo(ordinal++, catalogName, schemaName, columnTableName, columnName, dataType, binaryEncoding, columnSize, precision, scale, isDbGenerated, isOwnedByDb, isHidden, isNullable, isReadOnly, isKey, isAutoIncrement, description, references, otherAttributes);
            visibleColumns.Add(column);
          }
        }

        rowIndex++;
      }

      // Hidden columns are re-created with ordinals continuing after the last visible one and
      // appended at the end, so visible positions stay contiguous from zero.
      for (ItemEnumerator<EvdeFen.Sql.ColumnInfo> hiddenEnumerator = hiddenColumns.CreateEnumerator(); hiddenEnumerator.MoveNext();)
      {
        EvdeFen.Sql.ColumnInfo hidden = hiddenEnumerator.get_Current();

        EvdeFen.Sql.ColumnInfo renumbered = EvdeFen.Sql.ColumnInfo.CreateFrom(hidden, nextOrdinal++, hidden.GetCatalogName(), hidden.GetSchemaName(), hidden.GetTableName(), hidden.GetTableAlias(), hidden.GetColumnName(), hidden.GetColumnAlias(), hidden.GetDataType(), hidden.GetBinaryDataType(), hidden.GetColumnSize(), hidden.GetPrecision(), hidden.GetScale(), hidden.GetIsDbGenerated(), hidden.GetIsOwnedByDB(), hidden.GetIsHidden(), hidden.GetIsNullable(), hidden.GetIsReadonly(), hidden.GetIsKey(), hidden.GetIsAutoIncrement(), hidden.GetDescription(), hidden.GetReference());
        visibleColumns.Add(renumbered);
      }

      return visibleColumns.ToTypedArray(typeof(EvdeFen.Sql.ColumnInfo));
    }

    /// <summary>
    /// Returns null only when sys_tablecolumns.rsd is missing, which lets GetColumns fall back to
    /// NextAccess. Hidden columns are always included.
    /// </summary>
    private EvdeFen.Sql.ColumnInfo[] GetTableColumns(string catalog, string schema, string table)
    {
      string scriptName = "sys_tablecolumns.rsd";

      if (StringUtil.Exists(StringUtil.CombinePath(Connection.GetScriptDirectory(), scriptName)) || GetDialect().HasScript(scriptName))
      {
        string scriptPath = StringUtil.CombinePath(Connection.GetScriptDirectory(), scriptName);
        ColumnCollection inputs = new ColumnCollection();

        if (table != null)
        {
          inputs.Set("TableName", table);
        }

        if (catalog != null)
        {
          inputs.Set("CatalogName", catalog);
        }

        if (schema != null)
        {
          inputs.Set("SchemaName", schema);
        }

        // The list starts empty, so the script runs unless the connection is offline. Offline, the
        // result is an empty non-null array, and GetColumns does not fall back to NextAccess.
        RecordList<IValueNode> rows = new RecordList<IValueNode>();

        if (rows.CountItems() == 0 && Connection.IsOffline() == false)
        {
          try
          {
            rows = ExecuteStatement(null, null, null, 0, scriptPath, inputs, 0, AccessMode.USE_CLONE_FILE);
          }
          catch (LogException error)
          {
            bool caseSensitive = Connection.GetBoolOption(DbOptions.CaseSensitive, false);

            if (caseSensitive && StringUtil.AreEqual("404", error.GetSource()))
            {
              string source = error.GetSource();
              string message = error.GetBaseMessage() + "\r\nHint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case.";

              throw ErrorFactory.Wrap(source, message, error, ProviderConfig.DataSourceName);
            }

            throw;
          }
        }

        return BuildColumnInfos(table, rows, true);
      }

      return null;
    }

    /// <summary>
    /// Returns null only when sys_tables.rsd is missing. Otherwise the method runs the script and
    /// filters its rows by table type and by catalog and schema match. It also marks whether each
    /// table supports fetching deleted rows, then builds TableInfo objects from the surviving rows.
    /// </summary>
    private EvdeFen.Sql.TableInfo[] GetTableInfos(string catalog, string schema, string table, string[] tableTypes)
    {
      string scriptName = "sys_tables.rsd";

      if (StringUtil.Exists(StringUtil.CombinePath(Connection.GetScriptDirectory(), scriptName)) || GetDialect().HasScript(scriptName))
      {
        string scriptPath = StringUtil.CombinePath(Connection.GetScriptDirectory(), scriptName);
        ColumnCollection inputs = new ColumnCollection();

        if (catalog != null)
        {
          inputs.Set("CatalogName", catalog);
        }

        if (schema != null)
        {
          inputs.Set("SchemaName", schema);
        }

        if (table != null)
        {
          inputs.Set("TableName", table);
        }

        if (tableTypes != null)
        {
          // The requested types go to the script as a list under TableType.
          inputs.Set("TableType", new List<string>(tableTypes));
        }

        RecordList<IValueNode> rows = null;
        RecordList<EvdeFen.Sql.TableInfo> tables = new RecordList<EvdeFen.Sql.TableInfo>();

        // rows is null at this point, so the script always runs.
        if (rows == null || rows.CountItems() < 1)
        {
          try
          {
            rows = ExecuteStatement(null, null, null, 0, scriptPath, inputs, 0, AccessMode.USE_CLONE_FILE);
          }
          catch (LogException error)
          {
            bool caseSensitive = Connection.GetBoolOption(DbOptions.CaseSensitive, false);

            if (caseSensitive && StringUtil.AreEqual("404", error.GetSource()))
            {
              string source = error.GetSource();
              string message = error.GetBaseMessage() + "\r\nHint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case.";

              throw ErrorFactory.Wrap(source, message, error, ProviderConfig.DataSourceName);
            }

            throw;
          }
        }

        // Tables named in ReplicationSkipGetDeleted are stored lower-cased, so the lookup below
        // ignores case.
        ColumnCollection skipGetDeleted = new ColumnCollection();
        string[] skipGetDeletedTables = Connection.GetStringListOption(DbOptions.ReplicationSkipGetDeleted);

        foreach (string skipTable in skipGetDeletedTables)
        {
          skipGetDeleted.Set(skipTable.ToLower(), true);
        }

        NameCollector collector = new NameCollector(null);

        for (ItemEnumerator<IValueNode> rowEnumerator = rows.CreateEnumerator(); rowEnumerator.MoveNext();)
        {
          IValueNode row = rowEnumerator.get_Current();
          string tableType = row.GetValue("TableType");

          // A row is dropped only when types were requested and the row has a non-empty type that
          // is not among them. Rows with no type always pass.
          if (tableTypes != null && StringUtil.IsNullOrEmpty(tableType) == false && StringUtil.ContainsItem(tableTypes, tableType) == false)
          {
            continue;
          }

          string catalogName = row.GetValue("BaseCatalogName");
          string schemaName = row.GetValue("BaseSchemaName");
          string tableName = row.GetValue("TableName");
          string description = row.GetValue("Description");
          bool isHidden = StringUtil.ToBoolean(row.GetValue("IsHidden"), false);
          bool catalogMatches = catalog == null || catalogName == null || StringUtil2.NamesMatch(catalog, catalogName);
          bool schemaMatches = schema == null || schemaName == null || StringUtil2.NamesMatch(schema, schemaName);

          if (catalogMatches && schemaMatches)
          {
            // SupportGetDeleted defaults to true and is forced to false for tables in the skip
            // list, whatever the script said.
            bool supportGetDeleted = StringUtil.ToBoolean(row.GetValue("SupportGetDeleted"), true);

            if (supportGetDeleted)
            {
              string tableKey = StringUtil.ToLowerSafe(tableName);

              if (skipGetDeleted.ContainsKey(tableKey))
              {
                supportGetDeleted = false;
              }
            }

            // The adjusted value is written back into the row before CollectNames reads it.
            row.SetValue("SupportGetDeleted", supportGetDeleted ? "true" : "false");
            RecordList<string> otherAttributes = collector.CollectNames(row);
            tables.Add(new EvdeFen.Sql.TableInfo(GetCatalogOrDefault(catalogName), this.GetSchemaOrDefault(schemaName), tableName, tableType, null, description, isHidden, otherAttributes));
          }
        }

        return tables.ToTypedArray(typeof(EvdeFen.Sql.TableInfo));
      }

      return null;
    }

    /// <summary>
    /// Runs CREATE TABLE through sys_tables.rsd, passing the table name, the original SQL and the
    /// column definitions. The method returns null when the script is missing, so ExecuteQuery can
    /// try NextAccess.
    /// </summary>
    private EvdeFen.Sql.IResultSet ExecuteCreateTable(EvdeFen.Sql.SQLQuery query)
    {
      EvdeFen.Sql.SqlParser parser = query.GetQuery();
      string scriptName = "sys_tables.rsd";
      string scriptPath = StringUtil.CombinePath(Connection.GetScriptDirectory(), scriptName);

      if (new LockFile(scriptPath).Exists() == false && GetDialect().HasScript(scriptName) == false)
      {
        return null;
      }

      EvdeFen.Sql.SqlCreateTableStatement createTable = parser.GetCreateTable();
      ColumnCollection inputs = new ColumnCollection();

      inputs.Set("table", createTable.GetTableName());
      inputs.Set("query", parser.GetOriginal());
      AddColumnDefinitions(inputs, createTable.GetColumnDefinitions(), false);

      bool isSupported = false;

      // When the connection supports the "create" property, the method and existence checks below
      // are skipped entirely.
      if (Connection.IsConnectionPropertySupported("create"))
      {
        isSupported = true;
      }

      if (!isSupported)
      {
        IValueNode metadata = LoadMetadataRows(scriptName, true).GetAt(0);
        string methods = metadata.GetValue("info:methods");
        // The script's info:methods must contain "post", matched as a substring in any case, for
        // CREATE TABLE to be allowed.
        bool allowsPost = methods != null && methods.ToLower().Contains("post");

        if (allowsPost == false)
        {
          throw ErrorFactory.Create("ExecuteException", "The query cannot be executed: [CREATE TABLE] is not supported.");
        }

        TableInfoCollection existing = Connection.FindTables(null, null, createTable.GetTableName());

        // An existing table is an error unless the statement used IF NOT EXISTS. In that case an
        // empty result comes back and the script does not run.
        if (existing.Count() > 0)
        {
          if (createTable.GetCreateIfNotExists() == true)
          {
            return new ResultSetChain(Connection, null).WithRowsOf(new EvdeFen.Sql.ColumnInfo[0], new GrowList<ValueList>()).GetResultSet();
          }

          throw ErrorFactory.Create("ExecuteException", "The table [{0}] already exists.", createTable.GetTableName());
        }
      }

      EvdeFen.Sql.IDataStatement statement = new DataStatement(Connection, new EvdeFen.Sql.SQLQuery(parser, 1, null, null));

      try
      {
        // The statement is closed in finally whether the script succeeds or throws.
        ExecuteStatement(statement, statement.GetQuery(), null, 0, scriptName, inputs, 1, AccessMode.ALWAYS_CLONE_FILE);
        return new ResultSetChain(Connection, null).WithLimit(0).GetResultSet();
      }
      finally
      {
        statement.Close();
      }
    }

    /// <summary>
    /// Runs DROP TABLE through sys_tables.rsd. Without the "drop" property, the script's methods
    /// must include "delete" and the table must exist. IF EXISTS on a missing table returns an
    /// empty result with limit -1 instead of throwing.
    /// </summary>
    private EvdeFen.Sql.IResultSet ExecuteDropTable(EvdeFen.Sql.SQLQuery query)
    {
      EvdeFen.Sql.SqlParser parser = query.GetQuery();
      string scriptName = "sys_tables.rsd";
      string scriptPath = StringUtil.CombinePath(Connection.GetScriptDirectory(), scriptName);

      if (new LockFile(scriptPath).Exists() == false && GetDialect().HasScript(scriptName) == false)
      {
        return null;
      }

      EvdeFen.Sql.SqlDropStatement dropTable = parser.GetDrop();
      ColumnCollection inputs = new ColumnCollection();

      inputs.Set("table", dropTable.GetTableName());
      inputs.Set("query", parser.GetOriginal());

      bool isSupported = false;

      if (Connection.IsConnectionPropertySupported("drop"))
      {
        isSupported = true;
      }

      if (!isSupported)
      {
        IValueNode metadata = LoadMetadataRows(scriptName, true).GetAt(0);
        string methods = metadata.GetValue("info:methods");
        bool allowsDelete = methods != null && methods.ToLower().Contains("delete");

        if (allowsDelete == false)
        {
          throw ErrorFactory.Create("ExecuteException", "The query cannot be executed: [DROP TABLE] is not supported.");
        }

        EvdeFen.Sql.SqlTable sqlTable = dropTable.GetTable();
        TableInfoCollection existing = Connection.FindTables(sqlTable.GetCatalog(), sqlTable.GetSchema(), sqlTable.GetName());

        if (existing.Count() <= 0)
        {
          if (dropTable.GetDropIfExist() == true)
          {
            return new ResultSetChain(Connection, null).WithLimit(-1).GetResultSet();
          }

          throw ErrorFactory.Create("ExecuteException", "The table [{0}] does not exist.", dropTable.GetTableName());
        }
      }

      EvdeFen.Sql.IDataStatement statement = new DataStatement(Connection, new EvdeFen.Sql.SQLQuery(parser, 1, null, null));

      try
      {
        ExecuteStatement(statement, statement.GetQuery(), null, 0, scriptName, inputs, 3, AccessMode.ALWAYS_CLONE_FILE);
        return new ResultSetChain(Connection, null).WithLimit(0).GetResultSet();
      }
      finally
      {
        statement.Close();
      }
    }

    /// <summary>
    /// Runs ALTER TABLE through sys_tables.rsd, passing the table, the original SQL, the alter
    /// option and the column definitions. Without the "alter" property, the script's methods must
    /// include "merge" and the table must exist, unless IF EXISTS is given.
    /// </summary>
    private EvdeFen.Sql.IResultSet ExecuteAlterTable(EvdeFen.Sql.SQLQuery query)
    {
      EvdeFen.Sql.SqlParser parser = query.GetQuery();
      string scriptName = "sys_tables.rsd";
      string scriptPath = StringUtil.CombinePath(Connection.GetScriptDirectory(), scriptName);

      if (new LockFile(scriptPath).Exists() == false && GetDialect().HasScript(scriptName) == false)
      {
        return null;
      }

      EvdeFen.Sql.SqlAlterTableStatement alterTable = parser.GetAlterTable();
      ColumnCollection inputs = new ColumnCollection();

      inputs.Set("table", alterTable.GetTableName());
      inputs.Set("query", parser.GetOriginal());

      EvdeFen.Sql.AlterTableAction action = alterTable.GetAlterTableAction();

      // Only add, alter and drop column set an "alteroption" input. Any other option leaves it
      // unset.
      switch (action.GetAlterOption())
      {
        case EvdeFen.Sql.SqlAlterOptions.ADD_COLUMN:
          inputs.Set("alteroption", "ADD COLUMN");
          break;
        case EvdeFen.Sql.SqlAlterOptions.ALTER_COLUMN:
          inputs.Set("alteroption", "ALTER COLUMN");
          break;
        case EvdeFen.Sql.SqlAlterOptions.DROP_COLUMN:
          inputs.Set("alteroption", "DROP COLUMN");
          break;
      }

      AddColumnDefinitions(inputs, action.GetColumnDefinitions(), action.GetAlterOption() == EvdeFen.Sql.SqlAlterOptions.DROP_COLUMN);

      bool isSupported = false;

      if (Connection.IsConnectionPropertySupported("alter"))
      {
        isSupported = true;
      }

      if (!isSupported)
      {
        IValueNode metadata = LoadMetadataRows(scriptName, true).GetAt(0);
        string methods = metadata.GetValue("info:methods");
        bool allowsMerge = methods != null && methods.ToLower().Contains("merge");

        if (allowsMerge == false)
        {
          throw ErrorFactory.Create("ExecuteException", "The query cannot be executed: [ALTER TABLE] is not supported.");
        }

        EvdeFen.Sql.SqlTable sqlTable = alterTable.GetTable();
        TableInfoCollection existing = Connection.FindTables(sqlTable.GetCatalog(), sqlTable.GetSchema(), sqlTable.GetName());

        if (existing.Count() <= 0)
        {
          if (alterTable.HasIfExists() == true)
          {
            return new ResultSetChain(Connection, null).WithRowsOf(new EvdeFen.Sql.ColumnInfo[0], new GrowList<ValueList>()).GetResultSet();
          }

          throw ErrorFactory.Create("ExecuteException", "The table [{0}] does not exist.", alterTable.GetTableName());
        }
      }

      EvdeFen.Sql.IDataStatement statement = new DataStatement(Connection, new EvdeFen.Sql.SQLQuery(parser, 1, null, null));

      try
      {
        ExecuteStatement(statement, statement.GetQuery(), null, 0, scriptName, inputs, 2, AccessMode.ALWAYS_CLONE_FILE);
        return new ResultSetChain(Connection, null).WithLimit(0).GetResultSet();
      }
      finally
      {
        statement.Close();
      }
    }

    /// <summary>
    /// Flattens column definitions into parallel lists, so index i of every list describes the same
    /// column. For "id INT key" and "name VARCHAR", columnname becomes [id, name] and iskey becomes
    /// ["true", "false"]. Null definitions set no inputs at all.
    /// </summary>
    private static void AddColumnDefinitions(ColumnCollection inputs, SqlCollection<SqlColumnDefinition> definitions, bool isDropColumn)
    {
      if (definitions != null)
			{
				RecordList<string> columnNames = new RecordList<string>();
				RecordList<string> dataTypes = new RecordList<string>();
				RecordList<string> providerDataTypes = new RecordList<string>();
				RecordList<string> isKeys = new RecordList<string>();
				RecordList<string> columnSizes = new RecordList<string>();
				RecordList<string> scales = new RecordList<string>();
				RecordList<string> isNullables = new RecordList<string>();
				RecordList<string> defaultValues = new RecordList<string>();
				RecordList<string> autoIncrements = new RecordList<string>();
				SqlCollectionEnum<SqlColumnDefinition> definitionEnumerator = definitions.GetEnumerator();
				try
				{
					while (definitionEnumerator.MoveNext())
					{
						SqlColumnDefinition definition = definitionEnumerator.Current;
						columnNames.Add(definition.ColumnName);
						dataTypes.Add(definition.DataType);
						providerDataTypes.Add(definition.ProviderDataType);
						isKeys.Add(definition.IsKey ? "true" : "false");
						columnSizes.Add(definition.ColumnSize);
						scales.Add(definition.Scale);
						isNullables.Add(definition.IsNullable ? "true" : "false");
						defaultValues.Add(definition.DefaultValue);
						autoIncrements.Add(definition.AutoIncrement);
					}
				}
				finally
				{
					// The enumerator is disposed even if reading a definition throws.
					if (definitionEnumerator != null)
					{
						((System.IDisposable)definitionEnumerator).Dispose();
					}
				}
				inputs.Set("columnname", columnNames);
				inputs.Set("datatype", dataTypes);
				inputs.Set("rsbdatatype", providerDataTypes);
				inputs.Set("iskey", isKeys);
				inputs.Set("columnsize", columnSizes);
				inputs.Set("scale", scales);
				inputs.Set("isnullable", isNullables);
				inputs.Set("columndefault", defaultValues);
				inputs.Set("autoincrement", autoIncrements);
			}
		}

		/// <summary>
		/// Returns a flat list that alternates names and their first indexed values. A row {A: "1",
		/// B: null} yields ["A", "1"], because names whose value is null are skipped.
		/// </summary>
		private static RecordList<string> GetExtraAttributes(IValueNode row)
		{
			string[] names = row.GetNames();
			RecordList<string> attributes = new RecordList<string>();
			foreach (string name in names)
			{
				if (row.GetIndexedValue(name, 0) != null)
				{
					attributes.Add(name);
					attributes.Add(row.GetIndexedValue(name, 0));
				}
			}
			return attributes;
		}

		/// <summary>
		/// Fills the shared array on first use. Later calls leave it untouched.
		/// </summary>
		private static void EnsureColumnAttributeNames()
		{
			if (columnAttributeNames == null)
			{
				columnAttributeNames = new string[18] {
				"IsKey",
				"IsReadOnly",
				"IsDBGenerated",
				"IsAutoIncrement",
				"NumericScale",
				"ColumnSize",
				"IsNullable",
				"TableName",
				"IsOwnedByDB",
				"IsHidden",
				"ColumnName",
				"BaseCatalogName",
				"BaseSchemaName",
				"Description",
				"References",
				"DataTypeName",
				"decimal_digits",
				"scale"
				};
			}
		}

		/// <summary>
		/// Creates a schema file named after the table in the script directory by running
		/// "CreateSchema.mirorel". The method throws first if the host's allowed operations lack
		/// CreateSchemaFlag. It returns early if a metadata source for the table is already found.
		/// Failures of the generation script itself are logged, not thrown.
		/// </summary>
		private void CreateSchemaFile(string catalogName, string schemaName, string tableName)
		{
			if ((base.Host.GetAllowedOperations() & OperationFlags.CreateSchemaFlag) == 0)
			{
				throw ErrorFactory.Create("CreateSchema", "The provider does not allow the \"{0}\" operation.", "CREATE SCHEMA");
			}

			string operationName = "CreateSchema";
			string fileName = tableName + ".rsd";

			try
			{
				// Any exception while looking for existing metadata is ignored, and generation
				// proceeds as if nothing was found.
				FileStatus status = SqlSchemaHelper.GetColumnMetadataSource(Connection.GetScriptDirectory(), GetDialect(), tableName);

				if (status == FileStatus.FILE_FOUND)
				{
					return;
				}
			}
			catch (Exception)
			{
			}

			ColumnCollection inputs = new ColumnCollection();
			string fileNameKey = "FileName";
			string scriptDirectory = Connection.GetScriptDirectory();

			// A missing script directory is created, so the generated file has somewhere to go.
			bool flag = StringUtil.Exists(scriptDirectory);

			if (!flag)
			{
				StringUtil.CreateDirectory(scriptDirectory);
			}

			inputs.Set("TableName", tableName);
			inputs.Set(fileNameKey, StringUtil.CombinePath(scriptDirectory, fileName));

			// The flag holds the negation of the option, so the block below runs only when
			// multiple schemas are supported. An empty schema name then falls back to the "schema"
			// connection property.
			flag = !Connection.IsOptionSet(DbOptions.SupportsMultipleSchemas);

			if (!flag)
			{
				flag = !StringUtil.IsNullOrEmpty(schemaName);

				if (!flag)
				{
					schemaName = Connection.GetConnectionProperty("schema");
				}

				inputs.Set("SchemaName", schemaName);
			}

			// Same pattern for catalogs: the block runs only when multiple catalogs are supported,
			// and an empty name falls back to the "catalog" connection property.
			flag = !Connection.IsOptionSet(DbOptions.SupportsMultipleCatalogs);

			if (!flag)
			{
				flag = !StringUtil.IsNullOrEmpty(catalogName);

				if (!flag)
				{
					catalogName = Connection.GetConnectionProperty("catalog");
				}

				inputs.Set("CatalogName", catalogName);
			}

			try
			{
				ExecuteStatement(null, null, null, 0, operationName + ".mirorel", inputs, 1, AccessMode.ALWAYS_CLONE_FILE);
			}
			catch (Exception ex)
			{
				Connection.WriteLog(StringUtil.GetErrorMessage(ex), 0, "INFO", "Connec");
			}
		}

		/// <summary>
		/// Lists tables and views through the connection and requests a schema file for each entry.
		/// Only entries typed "TABLE" from the table list and "VIEW" from the view list qualify,
		/// compared in any case. A failure to list either kind goes to HandleError, and if
		/// HandleError returns, that list stays empty while the other is still processed.
		/// </summary>
		private void GenerateSchemaFiles(string catalog, string schema)
		{
			EvdeFen.Sql.TableInfo[] tables = new EvdeFen.Sql.TableInfo[0];
			EvdeFen.Sql.TableInfo[] views = new EvdeFen.Sql.TableInfo[0];
			try
			{
				ParseOptions2 tableOptions = new ParseOptions2();
				tableOptions.TrimValues = Connection.GetBoolOption(DbOptions.ExpandCatalogSchemas, true);
				tableOptions.AllowEmpty = false;
				tables = Connection.GetTableList(catalog, schema, null, tableOptions);
			}
			catch (Exception ex)
			{
				Connection.HandleError(ex, 0);
			}
			try
			{
				ParseOptions2 viewOptions = new ParseOptions2();
				viewOptions.TrimValues = Connection.GetBoolOption(DbOptions.ExpandCatalogSchemas, true);
				viewOptions.AllowEmpty = false;
				views = Connection.GetViewList(catalog, schema, null, viewOptions);
			}
			catch (Exception ex)
			{
				Connection.HandleError(ex, 0);
			}
			for (int i = 0; i < tables.Length; i++)
			{
				EvdeFen.Sql.TableInfo tableInfo = tables[i];
				if (StringUtil.EqualsIgnoreCase("TABLE", tableInfo.GetTableType()))
				{
					CreateSchemaFile(tableInfo.GetCatalogName(), tableInfo.GetSchemaName(), tableInfo.GetTableName());
				}
			}
			for (int i = 0; i < views.Length; i++)
			{
				EvdeFen.Sql.TableInfo viewInfo = views[i];
				if (StringUtil.EqualsIgnoreCase("VIEW", viewInfo.GetTableType()))
				{
					CreateSchemaFile(viewInfo.GetCatalogName(), viewInfo.GetSchemaName(), viewInfo.GetTableName());
				}
			}
		}

	}

}
