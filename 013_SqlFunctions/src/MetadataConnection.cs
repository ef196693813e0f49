/*
 * Answers a data provider's transaction, metadata, connection and DDL requests by running named
 * .rsd scripts through CreateQueryResult. Each script is used when its file exists at the path
 * combined with connection.Lu() or when GetSchemaInfo().Ri accepts its name. When a script is not
 * available, many calls pass to nextAccess, the next layer in the chain. Catalogs, schemas and
 * procedures merge results from both sources, while tables, views, columns and procedure
 * parameters let a present script take precedence over the next layer. ExecuteQuery routes CREATE,
 * DROP and ALTER statements to sys_tables.rsd and every other statement to sys_data.rsd or
 * sys_call.rsd. Connect and GetColumns can also generate per-table schema files, and the
 * generatingSchema flag stops that work from starting again while it is already running.
 */
using EvdeFen.Sql;
using System;
using System.Collections;
using System.Data;

namespace SqlFunctions
{
    /// <summary>
    /// Each instance keeps only the generatingSchema flag of its own; the attribute-name table
    /// below is static and shared by all instances.
    /// </summary>
    internal class MetadataConnection : DataAccessBase2
    {
        /// <summary>
        /// Names of row fields that BuildColumnInfos passes to ColumnInfo as explicit arguments, so
        /// GetAttributes leaves them out of a column's extra attributes. EnsureColumnAttributeNames
        /// fills it on first use.
        /// </summary>
        private static string[] columnAttributeNames;
        /// <summary>
        /// True only while OnUse or OnStart schema generation runs, and reset in a finally block. A
        /// GetColumns or Connect call made while it is true skips generation, so generation does
        /// not start again inside itself.
        /// </summary>
        private bool generatingSchema = false;

        /// <summary>
        /// Hands both arguments to the base class. The methods below use nextAccess as the next
        /// layer and check it for null before each call, so a null next layer is tolerated.
        /// </summary>
        public MetadataConnection(IDataConnection connection, IDataAccess nextAccess) : base(connection, nextAccess) { }

        ///<summary>Gets the current autocommit mode.</summary>
        override public bool GetAutoCommit()
        {
            // The script branch is taken when the file exists or Ri accepts the name. In that case
            // nextAccess is not consulted at all, even if the script returns no rows.
            if (Utilities.FileExists(Utilities.CombinePath(connection.Lu(), "sys_transaction.rsd")) || GetSchemaInfo().Ri("sys_transaction.rsd"))
            {
                PropertyMap inputs = new PropertyMap();
                // Every transaction method below sends sys_transaction.rsd a different Verb value:
                // GETAUTOCOMMIT, SETAUTOCOMMIT, BEGIN, COMMIT, ROLLBACK or SETISOLATIONLEVEL.
                inputs.ReplaceValue("Verb", "GETAUTOCOMMIT");
                string location = Utilities.CombinePath(connection.Lu(), "sys_transaction.rsd");
                ItemList<ResultRow> rows = CreateQueryResult(null, null, 0, location, inputs, 0, AccessMode.Read);
                // Only the first row's autocommit field is read. A null or empty result falls
                // through to the final return true.
                if (rows != null && rows.CountItems() > 0)
                {
                    // true is passed as ParseBoolStrict's second argument, which matches the value
                    // this method returns when nothing else applies.
                    return Utilities.ParseBoolStrict(rows.GetItem(0).uT("autocommit"), true);
                }
            }
            else
            {
                if (nextAccess != null) return nextAccess.GetAutoCommit();
            }
            // Reached when the script yields no rows, or when there is neither a script nor a next
            // layer.
            return true;
        }

        ///<summary>Sets the autocommit mode.</summary>
        override public void SetAutoCommit(bool autoCommit)
        {
            // Uses the same availability check as GetAutoCommit. A present script fully replaces
            // the next layer's SetAutoCommit.
            if (Utilities.FileExists(Utilities.CombinePath(connection.Lu(), "sys_transaction.rsd")) || GetSchemaInfo().Ri("sys_transaction.rsd"))
            {
                PropertyMap inputs = new PropertyMap();
                inputs.ReplaceValue("Verb", "SETAUTOCOMMIT");
                // The flag is sent as the literal text true or false.
                inputs.ReplaceValue("AutoCommit", (autoCommit ? "true" : "false"));
                string location = Utilities.CombinePath(connection.Lu(), "sys_transaction.rsd");
                // Sent with AccessMode.Read like the other transaction verbs; the returned rows
                // are ignored.
                CreateQueryResult(null, null, 0, location, inputs, 0, AccessMode.Read);
            }
            else
            {
                // With no script and no next layer, the call does nothing and reports nothing.
                if (nextAccess != null) nextAccess.SetAutoCommit(autoCommit);
            }
        }

        ///<summary>Start a transaction.</summary>
        public override void BeginTransaction()
        {
            // A present script fully replaces the next layer's BeginTransaction; the two are never
            // both called.
            if (Utilities.FileExists(Utilities.CombinePath(connection.Lu(), "sys_transaction.rsd")) || GetSchemaInfo().Ri("sys_transaction.rsd"))
            {
                PropertyMap inputs = new PropertyMap();
                inputs.ReplaceValue("Verb", "BEGIN");
                string location = Utilities.CombinePath(connection.Lu(), "sys_transaction.rsd");
                // Rows returned for BEGIN are ignored. Any failure reaches the caller as an
                // exception from CreateQueryResult.
                CreateQueryResult(null, null, 0, location, inputs, 0, AccessMode.Read);
            }
            else
            {
                if (nextAccess != null) nextAccess.BeginTransaction();
            }
        }

        ///<summary>End a transaction by committing.</summary>
        public override void CommitTransaction()
        {
            // Uses the same rule as BeginTransaction: the script handles COMMIT alone when
            // present, and otherwise the next layer does.
            if (Utilities.FileExists(Utilities.CombinePath(connection.Lu(), "sys_transaction.rsd")) || GetSchemaInfo().Ri("sys_transaction.rsd"))
            {
                PropertyMap inputs = new PropertyMap();
                inputs.ReplaceValue("Verb", "COMMIT");
                string location = Utilities.CombinePath(connection.Lu(), "sys_transaction.rsd");
                CreateQueryResult(null, null, 0, location, inputs, 0, AccessMode.Read);
            }
            else
            {
                if (nextAccess != null) nextAccess.CommitTransaction();
            }
        }

        ///<summary>End a transaction by rolling back all changes.</summary>
        public override void RollbackTransaction()
        {
            // Uses the same rule as BeginTransaction: the script handles ROLLBACK alone when
            // present, and otherwise the next layer does.
            if (Utilities.FileExists(Utilities.CombinePath(connection.Lu(), "sys_transaction.rsd")) || GetSchemaInfo().Ri("sys_transaction.rsd"))
            {
                PropertyMap inputs = new PropertyMap();
                inputs.ReplaceValue("Verb", "ROLLBACK");
                string location = Utilities.CombinePath(connection.Lu(), "sys_transaction.rsd");
                CreateQueryResult(null, null, 0, location, inputs, 0, AccessMode.Read);
            }
            else
            {
                if (nextAccess != null) nextAccess.RollbackTransaction();
            }
        }

        ///<summary>Gets the transaction isolation mode.</summary>
        public override int GetIsolationLevel()
        {
            // The script is never asked for this value, even though SetIsolationLevel can send one
            // to it. The fallback -1 equals (int)IsolationLevel.Unspecified.
            if (nextAccess != null) return nextAccess.GetIsolationLevel();
            return -1;
        }

        ///<summary>Sets the transaction isolation mode.</summary>
        public override void SetIsolationLevel(int isolationLevel)
        {
            if (Utilities.FileExists(Utilities.CombinePath(connection.Lu(), "sys_transaction.rsd")) || GetSchemaInfo().Ri("sys_transaction.rsd"))
            {
                PropertyMap inputs = new PropertyMap();
                inputs.ReplaceValue("Verb", "SETISOLATIONLEVEL");
                // Cases are System.Data.IsolationLevel members cast to int. For example,
                // Unspecified is -1 and is sent as REPEATABLE READ, the same text used for
                // RepeatableRead (65536).
                switch (isolationLevel)
                {
                    case (int)System.Data.IsolationLevel.ReadUncommitted:
                        {
                            inputs.ReplaceValue("IsolationLevel", "READ UNCOMMITTED");
                            break;
                        }
                    case (int)System.Data.IsolationLevel.RepeatableRead:
                    case (int)System.Data.IsolationLevel.Unspecified:
                        {
                            inputs.ReplaceValue("IsolationLevel", "REPEATABLE READ");
                            break;
                        }
                    case (int)System.Data.IsolationLevel.ReadCommitted:
                        {
                            inputs.ReplaceValue("IsolationLevel", "READ COMMITTED");
                            break;
                        }
                    case (int)System.Data.IsolationLevel.Serializable:
                        {
                            inputs.ReplaceValue("IsolationLevel", "SERIALIZABLE");
                            break;
                        }
                    // Any other value, such as IsolationLevel.Snapshot or Chaos, throws before the
                    // script runs, so nothing is sent.
                    default:
                        {
                            throw new DetailedException("ConnectionException", ErrorFactory.Q("Feature is not supported."));
                        }
                }
                string location = Utilities.CombinePath(connection.Lu(), "sys_transaction.rsd");
                CreateQueryResult(null, null, 0, location, inputs, 0, AccessMode.Read);
            }
            else
            {
                // The next layer receives the raw int, including values that the script branch
                // would reject.
                if (nextAccess != null) nextAccess.SetIsolationLevel(isolationLevel);
            }
        }

        /// <summary>
        /// Does nothing. The generatingSchema flag is restored by the finally blocks in GetColumns
        /// and Connect, not here.
        /// </summary>
        public override void Reset()
        {
        }

        //////////////////////////////////////////////////////////////////////////////////////
        /////////////////// Base DataProviderMetadata Implementation /////////////////////////
        //////////////////////////////////////////////////////////////////////////////////////

        ///<summary>
        ///Gets a list of catalogs available.
        ///</summary>
        public override string[] GetCatalogs()
        {
            // Catalogs from the next layer come first in the result, followed by one entry per
            // script row.
            ItemList<string> catalogs = new ItemList<string>();
            if (nextAccess != null)
            {
                string[] nextCatalogs = nextAccess.GetCatalogs();
                if (nextCatalogs != null)
                {
                    foreach (string catalog in nextCatalogs)
                    {
                        catalogs.Add(catalog);
                    }
                }
            }
            string scriptName = "sys_catalogs.rsd";
            // Unlike the transaction methods, a missing script is an error here even when the next
            // layer already returned catalogs; the throw discards them.
            if (Utilities.FileExists(Utilities.CombinePath(connection.Lu(), scriptName)) || GetSchemaInfo().Ri(scriptName))
            {
                string location = Utilities.CombinePath(connection.Lu(), scriptName);
                ItemList<ResultRow> rows = CreateQueryResult(null, null, 0, location, null, 0, AccessMode.Open);
                // A null result leaves only the next layer's entries.
                if (rows != null)
                {
                    using (SourceEnumerator<ResultRow> enumerator = rows.GetTypedEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            ResultRow row = enumerator.get_Current();
                            // Each row contributes its BaseCatalogName, null included. Entries are
                            // not de-duplicated, so a catalog reported by both sources appears
                            // twice.
                            catalogs.Add(row.uT("BaseCatalogName"));
                        }
                    }
                }
            }
            else
            {
                // The error message names the script, sys_catalogs.rsd, as the invalid object.
                throw ErrorFactory.O("ConnectionException", "Invalid object name '{0}'.", scriptName);
            }

            // The list is copied into a plain string array in insertion order.
            return catalogs.ToArrayOf(typeof(string));
        }

        ///<summary>
        ///Gets a list of schemas available.
        ///</summary>
        /// <param name="catalog">catalog name.</param>
        public override SchemaInfo[] GetSchemas(string catalog)
        {
            // The next layer's schemas lead the result; script rows are appended after them.
            ItemList<SchemaInfo> schemas = new ItemList<SchemaInfo>();
            if (nextAccess != null)
            {
                SchemaInfo[] nextSchemas = nextAccess.GetSchemas(catalog);
                if (nextSchemas != null)
                {
                    foreach (SchemaInfo schema in nextSchemas)
                    {
                        schemas.Add(schema);
                    }
                }
            }
            string scriptName = "sys_schemas.rsd";
            if (Utilities.FileExists(Utilities.CombinePath(connection.Lu(), scriptName)) || GetSchemaInfo().Ri(scriptName))
            {
                string location = Utilities.CombinePath(connection.Lu(), scriptName);
                PropertyMap inputs = new PropertyMap();
                // CatalogName is sent only when a catalog was given. A null catalog leaves the
                // input out rather than sending an empty value.
                if (catalog != null) inputs.ReplaceValue("CatalogName", catalog);
                ItemList<ResultRow> rows = CreateQueryResult(null, null, 0, location, inputs, 0, AccessMode.Open);
                if (rows != null)
                {
                    using (SourceEnumerator<ResultRow> enumerator = rows.GetTypedEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            ResultRow row = enumerator.get_Current();
                            // Every row field with a non-null value goes into the SchemaInfo's
                            // properties, including the catalog and schema names that are also
                            // passed separately.
                            PropertyMap properties = GetIndexerProperties(row);
                            schemas.Add(new SchemaInfo(row.uT("BaseCatalogName"), row.uT("BaseSchemaName"), properties));
                        }
                    }
                }
            }
            else
            {
                // As in GetCatalogs, a missing sys_schemas.rsd throws even after the next layer
                // has answered.
                throw ErrorFactory.O("ConnectionException", "Invalid object name '{0}'.", scriptName);
            }
            return schemas.ToArrayOf(typeof(SchemaInfo));
        }

        ///<summary>
        ///Gets a list of tables available.
        ///</summary>
        /// <param name="catalog">catalog name.</param>
        /// <param name="schema">schema name.</param>
        /// <param name="tableName">table name to filter table list.</param>
        public override TableInfo[] GetTables(string catalog, string schema, string tableName)
        {
            // GetTablesFromScript returns null only when sys_tables.rsd is unavailable. An empty
            // array from a present script is returned as is and stops the fallback.
            TableInfo[] tables = GetTablesFromScript(catalog, schema, tableName, TableKind.Table);
            if (tables != null)
            {
                return tables;
            }
            if (nextAccess != null) return nextAccess.GetTables(catalog, schema, tableName);
            // Reached only when there is no script and no next layer; callers get an empty array,
            // never null.
            return new TableInfo[] { };
        }

        ///<summary>
        ///Gets a list of views available.
        ///</summary>
        /// <param name="catalog">catalog name.</param>
        /// <param name="schema">schema name.</param>
        /// <param name="tableName">view name to filter view list.</param>
        public override TableInfo[] GetViews(string catalog, string schema, string tableName)
        {
            // Same precedence as GetTables, but using sys_views.rsd: the script result wins
            // whenever the script is available.
            TableInfo[] views = GetTablesFromScript(catalog, schema, tableName, TableKind.View);
            if (views != null)
            {
                return views;
            }
            // The next layer is asked only when sys_views.rsd is unavailable.
            if (nextAccess != null) return nextAccess.GetViews(catalog, schema, tableName);
            return new TableInfo[] { };
        }

        ///<summary>
        ///Gets a list of table columns available.
        ///</summary>
        /// <param name="catalog">catalog name.</param>
        /// <param name="schema">schema name.</param>
        /// <param name="tableName">table name.</param>
        public override ColumnInfo[] GetColumns(string catalog, string schema, string tableName)
        {
            // A null result means sys_tablecolumns.rsd is unavailable. A present script that
            // returns no rows gives an empty array, and the next layer is not asked.
            ColumnInfo[] columns = GetColumnsFromScript(catalog, schema, tableName);
            if (null == columns)
            {
                if (nextAccess != null) columns = nextAccess.GetColumns(catalog, schema, tableName);
            }

            // Skipped when generation is already running, so a nested GetColumns call returns its
            // columns without generating files.
            if (!generatingSchema)
            {
                try
                {
                    generatingSchema = true;
                    string generateSchemaFiles = connection.GetConnectionProperty("GenerateSchemaFiles");
                    // Generation runs only when the GenerateSchemaFiles property equals OnUse and
                    // connection.Xb returns false for _ignore_generateschemafiles.
                    bool ignoreGenerateSchemaFiles = connection.Xb("_ignore_generateschemafiles", false);
                    if (Utilities.EqualsInvariant("OnUse", generateSchemaFiles) && !ignoreGenerateSchemaFiles)
                    {
                        // With no table filter, one file is generated for each run of consecutive
                        // columns sharing catalog, schema and table, compared without case. For
                        // columns from tables A, A, B, A, the calls go to A, B and A again, three
                        // in all.
                        if (tableName == null)
                        {
                            string lastCatalog = null;
                            string lastSchema = null;
                            string lastTable = null;
                            // A null column array yields no iterations instead of a
                            // NullReferenceException.
                            foreach (ColumnInfo column in columns ?? new ColumnInfo[] { })
                            {
                                if (!Utilities.EqualsIgnoreCase(lastTable, column.GetTableName()) || !Utilities.EqualsIgnoreCase(lastSchema, column.GetSchemaName()) || !Utilities.EqualsIgnoreCase(lastCatalog, column.GetCatalogName()))
                                {
                                    this.GenerateSchemaFile(column.GetCatalogName(), column.GetSchemaName(), column.GetTableName());
                                    lastCatalog = column.GetCatalogName();
                                    lastSchema = column.GetSchemaName();
                                    lastTable = column.GetTableName();
                                }
                            }
                        }
                        else
                        {
                            // With a table filter, the file is generated for the requested names
                            // even when no columns came back.
                            this.GenerateSchemaFile(catalog, schema, tableName);
                        }
                    }
                }
                finally
                {
                    // Reset in finally so that an exception during generation does not leave
                    // generation blocked for later calls.
                    generatingSchema = false;
                }
            }

            // Null is turned into an empty array, so callers never receive null from this method.
            if (columns != null)
            {
                return columns;
            }
            else
            {
                return new ColumnInfo[] { };
            }
        }

        ///<summary>
        ///Gets a collection of indexes.
        ///</summary>
        /// <param name="catalog">catalog name.</param>
        /// <param name="schema">schema name.</param>
        /// <param name="tableName">table name.</param>
        public override IndexInfo[] GetIndexes(string catalog, string schema, string tableName)
        {
            ItemList<IndexInfo> indexes = new ItemList<IndexInfo>();
            string scriptName = "sys_indexes.rsd";
            // Unlike GetTables, there is no fallback to nextAccess: without sys_indexes.rsd, the
            // method throws at the end.
            if (Utilities.FileExists(Utilities.CombinePath(connection.Lu(), scriptName)) || GetSchemaInfo().Ri(scriptName))
            {
                string location = Utilities.CombinePath(connection.Lu(), scriptName);
                ItemList<ResultRow> rows = null;
                PropertyMap inputs = new PropertyMap();
                if (catalog != null) inputs.ReplaceValue("CatalogName", catalog);
                if (schema != null) inputs.ReplaceValue("SchemaName", schema);
                if (tableName != null) inputs.ReplaceValue("TableName", tableName);
                try
                {
                    // A read failure whose context is 404 gets a case-sensitivity hint added when
                    // connection.Xv returns true for DbOptions.CaseSensitive. Every other
                    // DetailedException is rethrown unchanged.
                    rows = CreateQueryResult(null, null, 0, location, inputs, 0, AccessMode.Read);
                }
                catch (DetailedException ex)
                {
                    if (connection.Xv(DbOptions.CaseSensitive, false) && Utilities.EqualsIgnoreCase("404", ex.GetContext()))
                    {
                        throw ErrorFactory.W(ex.GetContext(), ex.GetMessage() + "\r\nHint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case.", ex, ProviderMetadata.DataSourceName);
                    }
                    throw;
                }

                // These two options decide whether row-level catalog and schema names replace the
                // connection's own names below.
                bool multipleSchemas = connection.uR(DbOptions.SupportsMultipleSchemas);
                bool multipleCatalogs = connection.uR(DbOptions.SupportsMultipleCatalogs);

                // This map keeps a running column counter for each table's index. Rows of the same
                // index get increasing positions in the order they arrive; for example, two rows
                // of "PK" store 1 and then 2.
                TypedHashtable<string, int> positions = new TypedHashtable<string, int>();
                int position = 0;
                using (SourceEnumerator<ResultRow> enumerator = rows.GetTypedEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        ResultRow row = enumerator.get_Current();
                        // Catalog and schema restart from the connection's names on each row, so
                        // one row's override does not leak into the next. The table name, by
                        // contrast, carries over from earlier rows or from the tableName argument
                        // when a row lacks TableName.
                        string catalogName = connection.GetCatalogName();
                        string schemaName = connection.GetSchemaName();
                        // A row's BaseCatalogName is used when either option is on, but
                        // BaseSchemaName is used only when multiple schemas are supported.
                        if (multipleSchemas || multipleCatalogs)
                        {
                            if (row.uT("BaseCatalogName") != null)
                            {
                                catalogName = row.uT("BaseCatalogName");
                            }
                            if (multipleSchemas && row.uT("BaseSchemaName") != null)
                            {
                                schemaName = row.uT("BaseSchemaName");
                            }
                        }
                        if (row.uT("TableName") != null)
                        {
                            tableName = row.uT("TableName");
                        }
                        string columnName = row.uT("ColumnName");
                        string indexName = row.uT("IndexName");
                        // 3 is passed to ParseIntOrDefault as the default argument for IndexType.
                        // IsKey and IsUnique pass false as theirs.
                        int indexType = Utilities.ParseIntOrDefault(row.uT("IndexType"), 3);
                        bool isKey = Utilities.ParseBoolStrict(row.uT("IsKey"), false);
                        bool isUnique = Utilities.ParseBoolStrict(row.uT("IsUnique"), false);
                        // A nameless index is named after its column; for example, column Id gives
                        // Id_Index. Each such column therefore forms its own one-column index.
                        if (Utilities.IsNullOrEmpty(indexName))
                        {
                            indexName = columnName + "_Index";
                        }
                        string positionKey = catalogName + "\u0001" + schemaName + "\u0001" + tableName + "\u0001" + indexName;
                        if (positions.Contains(positionKey))
                        {
                            position = positions.GetItem(positionKey) + 1;
                        }
                        else
                        {
                            position = 1;
                        }
                        positions.SetItem(positionKey, position);
                        PropertyMap properties = new PropertyMap();
                        // The value passed is the stored counter; the first row of an index
                        // passes 1.
                        indexes.Add(new IndexInfo(GetCatalogOrDefault(catalogName), GetSchemaOrDefault(schemaName), tableName, indexName, columnName, isUnique, isKey, indexType, "A", position, properties));
                    }
                }
                // Indexes keep the order in which the script returned their rows, and the
                // positions depend on that order.
                return indexes.ToArrayOf(typeof(IndexInfo));
            }
            // Reached only when the script is unavailable. A present script that returns no rows
            // gives an empty array instead.
            throw new StatementException("Get_indexes is not supported.");
        }

        ///<summary>
        ///Gets a collection of stored procedures.
        ///</summary>
        /// <param name="catalog">catalog name.</param>
        /// <param name="schema">schema name.</param>
        /// <param name="procedureName">procedure name.</param>
        public override SpInfo[] GetProcedures(string catalog, string schema, string procedureName)
        {
            ItemList<SpInfo> procedures = new ItemList<SpInfo>();
            string scriptName = "sys_sps.rsd";
            // A missing sys_sps.rsd is not an error here; the result then holds only the next
            // layer's procedures.
            if (Utilities.FileExists(Utilities.CombinePath(connection.Lu(), scriptName)) || GetSchemaInfo().Ri(scriptName))
            {
                string location = Utilities.CombinePath(connection.Lu(), scriptName);
                ItemList<ResultRow> rows = null;
                PropertyMap inputs = new PropertyMap();
                if (catalog != null) inputs.ReplaceValue("CatalogName", catalog);
                if (schema != null) inputs.ReplaceValue("SchemaName", schema);
                if (procedureName != null) inputs.ReplaceValue("ProcedureName", procedureName);
                try
                {
                    rows = CreateQueryResult(null, null, 0, location, inputs, 0, AccessMode.Read);
                }
                catch (DetailedException ex)
                {
                    if (connection.Xv(DbOptions.CaseSensitive, false) && Utilities.EqualsIgnoreCase("404", ex.GetContext()))
                    {
                        throw ErrorFactory.W(ex.GetContext(), ex.GetMessage() + "\r\nHint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case.", ex, ProviderMetadata.DataSourceName);
                    }
                    throw;
                }

                using (SourceEnumerator<ResultRow> enumerator = rows.GetTypedEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        ResultRow row = enumerator.get_Current();
                        string catalogName = row.uT("BaseCatalogName");
                        string schemaName = row.uT("BaseSchemaName");
                        string name = row.uT("ProcedureName");
                        string procedureType = row.uT("ProcedureType");
                        if (Utilities.IsNullOrEmpty(procedureType))
                        {
                            procedureType = "PROCEDURE";
                        }
                        string description = row.uT("Description");
                        // A row passes when no catalog was asked for, when the row has none, or
                        // when StringSlicer.t accepts the requested and row values. Schemas are
                        // tested the same way, and both must pass.
                        bool catalogMatches = catalog == null || catalogName == null || StringSlicer.t(catalog, catalogName);
                        bool schemaMatches = schema == null || schemaName == null || StringSlicer.t(schema, schemaName);
                        if (catalogMatches && schemaMatches)
                        {
                            // All non-null row fields become name/value pairs, with none excluded.
                            ItemList<string> attributes = GetAttributes(row, null);
                            procedures.Add(new SpInfo(GetCatalogOrDefault(catalogName), GetSchemaOrDefault(schemaName), name, procedureType, description, attributes));
                        }
                    }
                }
            }

            // The next layer's procedures are appended after the script's, the reverse of
            // GetCatalogs where the next layer comes first. Duplicates are kept.
            if (nextAccess != null)
            {
                SpInfo[] nextProcedures = nextAccess.GetProcedures(catalog, schema, procedureName);
                if (nextProcedures != null)
                {
                    foreach (SpInfo procedure in nextProcedures)
                    {
                        procedures.Add(procedure);
                    }
                }
            }

            // Always returns an array; with no script and no next layer it is empty.
            return procedures.ToArrayOf(typeof(SpInfo));
        }

        ///<summary>
        ///Gets a description of stored procedure parameters and return columns available in the specified catalog.
        ///</summary>
        /// <param name="catalog">catalog name.</param>
        /// <param name="schema">schema name.</param>
        /// <param name="procedureName">procedure name.</param>
        public override SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedureName)
        {
            string scriptName = "sys_spparams.rsd";
            // When the script is present, the next layer is never asked, even if the script
            // returns no rows.
            if (Utilities.FileExists(Utilities.CombinePath(connection.Lu(), scriptName)) || GetSchemaInfo().Ri(scriptName))
            {
                PropertyMap inputs = new PropertyMap();
                string location = Utilities.CombinePath(connection.Lu(), scriptName);
                if (procedureName != null) inputs.ReplaceValue("ProcedureName", procedureName);
                if (catalog != null) inputs.ReplaceValue("CatalogName", catalog);
                if (schema != null) inputs.ReplaceValue("SchemaName", schema);
                ItemList<ResultRow> rows = null;
                try
                {
                    rows = CreateQueryResult(null, null, 0, location, inputs, 0, AccessMode.Read);
                }
                catch (DetailedException ex)
                {
                    if (connection.Xv(DbOptions.CaseSensitive, false) && Utilities.EqualsIgnoreCase("404", ex.GetContext()))
                    {
                        throw ErrorFactory.W(ex.GetContext(), ex.GetMessage() + "\r\nHint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case.", ex, ProviderMetadata.DataSourceName);
                    }
                    throw;
                }

                // index counts only kept rows, so ordinals stay contiguous. Rows for p1, a row
                // without ProcedureName, then p2 give p1 ordinal 0 and p2 ordinal 1.
                int index = 0;
                ItemList<SpParameterInfo> parameters = new ItemList<SpParameterInfo>();
                using (SourceEnumerator<ResultRow> enumerator = rows.GetTypedEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        ResultRow row = enumerator.get_Current();
                        string catalogName = row.uT("BaseCatalogName");
                        string schemaName = row.uT("BaseSchemaName");
                        string name = row.uT("ProcedureName");
                        if (Utilities.IsNullOrEmpty(name))
                        {
                            continue;
                        }
                        string parameterName = row.uT("ParameterName");
                        string direction = row.uT("Direction");
                        string dataTypeName = row.uT("DataTypeName");
                        string columnSize = row.uT("ColumnSize");
                        // A missing ColumnSize is sent to CreateProcedureParameter as the text
                        // 2000.
                        if (Utilities.IsNullOrEmpty(columnSize))
                        {
                            columnSize = "2000";
                        }
                        string numericScale = row.uT("NumericScale");
                        string description = row.uT("Description");
                        bool isRequired = Utilities.ParseBoolStrict(row.uT("IsRequired"), false);
                        // Parameters keep every non-null row field as an attribute, including
                        // fields already passed as arguments.
                        ItemList<string> attributes = GetAttributes(row, null);
                        parameters.Add(SqlMetadataHelper.CreateProcedureParameter(GetCatalogOrDefault(catalogName), GetSchemaOrDefault(schemaName), name, parameterName, direction, isRequired, dataTypeName, columnSize, numericScale, description, index++, attributes));
                    }
                }
                return parameters.ToArrayOf(typeof(SpParameterInfo));
            }
            else if (nextAccess != null)
            {
                // Used only when sys_spparams.rsd is unavailable.
                return nextAccess.GetProcedureParameters(catalog, schema, procedureName);
            }
            return new SpParameterInfo[] { };
        }

        //+++++++++++++++++++++++ Base Connection Implementation ++++++++++++++++++++++++++

        ///<summary>
        ///Executes a query and returns an IResultSet instance.
        ///</summary>
        /// <param name="sqlQuery">SQLQuery instance containing the query to execute.</param>
        /// <param name="queryParameters">a collection query parameters.</param>
        /// <param name="cacheControl">cache control value.</param>
        public override IResultSet ExecuteQuery(SQLQuery sqlQuery, QueryParameterCollection queryParameters, int cacheControl)
        {
            IResultSet res = null;

            EvdeFen.Sql.SqlParser sqlParser = sqlQuery.GetQuery();
            // Binding is skipped when CacheModeFlags.HasBitTwo is true for cacheControl. Otherwise
            // values are bound into the parsed query using the configured datetime string format,
            // with SqlValue.DEFAULTDATETIMEFORMAT passed as the default.
            if (!CacheModeFlags.HasBitTwo(cacheControl))
            {
                DataHelper.BindParameters(sqlParser, queryParameters, ProviderConfiguration.ConfigReader.GetConfigAsString(DbOptions.SourceDatetimeStringFormat, SqlValue.DEFAULTDATETIMEFORMAT));
            }
            // DDL is checked in the order CREATE, DROP, ALTER. Each handler returns null when
            // sys_tables.rsd is unavailable, which sends the query to the next layer below.
            if (sqlParser.GetCreateTable() != null)
            {
                res = CreateTable(sqlQuery);
            }
            else if (sqlParser.GetDrop() != null)
            {
                res = DropTable(sqlQuery);
            }
            else if (sqlParser.GetAlterTable() != null)
            {
                res = this.AlterTable(sqlQuery);
            }
            else
            {
                int commandType = sqlQuery.GetCommandType();
                string tableName = DataAccessBase2.ResolveTableName(sqlParser, commandType);

                // Names that IsDeletedTable recognizes are reduced to their base table name before
                // being passed to the script as Table.
                if (EvdeFen.Sql.SqlUtilities.IsDeletedTable(tableName))
                {
                    tableName = SqlMetadataHelper.GetBaseTableName(tableName);
                }

                // Pass-through queries get an empty input map instead of the built statement
                // parameters, though Table is still added below.
                bool buildParameters = !DataHelper.IsPassThroughQuery(connection, sqlQuery);
                // Only command type 1 that is not a stored procedure goes to sys_data.rsd. Any
                // other command type, and every stored procedure call, goes to sys_call.rsd.
                bool isDataQuery = commandType == 1 && !sqlParser.IsStoredProcedure();
                string location;
                if (isDataQuery)
                {
                    location = Utilities.CombinePath(connection.Lu(), "sys_data.rsd");
                }
                else
                {
                    location = Utilities.CombinePath(connection.Lu(), "sys_call.rsd");
                }
                PropertyMap inputs;
                if (!buildParameters)
                {
                    inputs = new PropertyMap();
                }
                else
                {
                    inputs = new StatementParameterBuilder(connection).BuildParameters(sqlQuery, queryParameters);
                }
                // If BuildParameters returns null, no Table input is set and the null map is
                // passed on.
                if (inputs != null)
                {
                    inputs.ReplaceValue("Table", tableName);
                }
                // Calls the base implementation directly, bypassing this class's own
                // ExecuteQueryInternal override.
                res = base.ExecuteQueryInternal(sqlQuery, queryParameters, cacheControl, location, inputs);
            }

            // A null result from any branch, including the DDL handlers, falls back to the next
            // layer; with no next layer the method returns null.
            if (res != null)
            {
                return res;
            }
            else
            {
                if (nextAccess != null) return nextAccess.ExecuteQuery(sqlQuery, queryParameters, cacheControl);
            }

            return null;

        }

        ///<summary>Tests the connection.</summary>
        public override void TestConnection()
        {
            // The next layer is tested first, so its failure propagates before this layer's own
            // test runs.
            if (nextAccess != null) nextAccess.TestConnection();
            // The value returned by connection.un for DbOptions.TestConnectionOp is cast to Type.
            // When it is null, no builder is created and the script path below is used.
            Type testType = (Type)connection.un(DbOptions.TestConnectionOp);
            // A non-null type is instantiated through Utilities.CreateInstance, cast to
            // IQueryBuilder, and run through the editor from GetQueryBuilder().x(null, null).
            IQueryBuilder maker = (testType == null) ? null : (IQueryBuilder)Utilities.CreateInstance(testType);
            if (maker != null)
            {
                ISchemaEditor editor = this.GetQueryBuilder().x(null, null);
                editor.Execute(maker);
            }
            else
            {
                // The test passes when sys_connect.rsd runs without throwing; its rows are
                // discarded.
                string scriptName = "sys_connect.rsd";
                if (Utilities.FileExists(Utilities.CombinePath(connection.Lu(), scriptName)) || this.GetSchemaInfo().Ri(scriptName))
                {
                    string location = Utilities.CombinePath(connection.Lu(), scriptName);
                    CreateQueryResult(null, null, 0, location, null, 0, AccessMode.Open);
                }
                else
                {
                    // Having neither a test type nor a connect script is reported as an error with
                    // context 600, not treated as a pass.
                    throw ErrorFactory.O("600", "This provider does not support testing connections.");
                }
            }
        }

        ///<summary>Connects to the specified resource using the connection settings.</summary>
        public override void Connect()
        {
            if (nextAccess != null) nextAccess.Connect();
            // sys_connect.rsd runs here only when connection.uR returns true for
            // UseConnectionPooling. Unlike TestConnection, a missing script is skipped without
            // error.
            if (connection.uR(DbOptions.UseConnectionPooling))
            {
                string scriptName = "sys_connect.rsd";
                if (Utilities.FileExists(Utilities.CombinePath(connection.Lu(), scriptName)) || GetSchemaInfo().Ri(scriptName))
                {
                    string location = Utilities.CombinePath(connection.Lu(), scriptName);
                    CreateQueryResult(null, null, 0, location, null, 0, AccessMode.Open);
                }
            }
            if (!generatingSchema)
            {
                try
                {
                    generatingSchema = true;
                    string generateSchemaFiles = connection.GetConnectionProperty("GenerateSchemaFiles");
                    bool ignoreGenerateSchemaFiles = connection.Xb("_ignore_generateschemafiles", false);
                    // OnStart generates files for all tables and views up front, whereas the OnUse
                    // mode in GetColumns generates them per request.
                    if (Utilities.EqualsInvariant("OnStart", generateSchemaFiles) && !ignoreGenerateSchemaFiles)
                    {
                        // Null catalog and schema ask for tables and views without a catalog or
                        // schema filter.
                        GenerateSchemaFiles(null, null);
                    }
                }
                finally
                {
                    // Cleared in finally so that a failed generation does not disable later OnUse
                    // generation in GetColumns.
                    generatingSchema = false;
                }
            }
        }

        ///<summary> Disconnects from the current data source.</summary>
        public override void Disconnect()
        {
            // The next layer disconnects first and outside the try, so its exceptions still
            // propagate.
            if (nextAccess != null) nextAccess.Disconnect();
            try
            {
                string scriptName = "sys_disconnect.rsd";
                if (Utilities.FileExists(Utilities.CombinePath(connection.Lu(), scriptName)) || GetSchemaInfo().Ri(scriptName))
                {
                    string location = Utilities.CombinePath(connection.Lu(), scriptName);
                    PropertyMap inputs = new PropertyMap();
                    CreateQueryResult(null, null, 0, location, inputs, 0, AccessMode.Close);
                }
            }
            catch (Exception ex)
            {
                // Script failures are formatted and passed to connection.Xk with 0 instead of
                // being thrown, so Disconnect returns normally after a script error.
                connection.Xk(ExceptionFormatter.L(ex), 0);
            }
        }

        /// <summary>
        /// Passes every argument straight to the base implementation and returns its result
        /// unchanged.
        /// </summary>
        override protected IResultSet ExecuteQueryInternal(SQLQuery sqlQuery, QueryParameterCollection queryParameters, int cacheControl, string queryLocation, PropertyMap inputs)
        {
            IResultSet result = base.ExecuteQueryInternal(sqlQuery, queryParameters, cacheControl, queryLocation, inputs);
            return result;
        }

        //////////////////////////////////////////////////////////////////////////////////////
        /////////////////// End of Base Connection Implementation ////////////////////////////
        //////////////////////////////////////////////////////////////////////////////////////

        ///<summary>
        ///Gets a list of table columns available.
        ///</summary>
        internal ColumnInfo[] BuildColumnInfos(string tableName, ItemList<ResultRow> columnList, bool returnHidden)
        {
            // Visible columns are collected first and hidden ones are set aside, so hidden columns
            // always end up after every visible column in the returned array.
            ItemList<ColumnInfo> columns = new ItemList<ColumnInfo>();
            ItemList<ColumnInfo> hiddenColumns = new ItemList<ColumnInfo>();
            // ordinal counts visible columns during the loop and then continues through the hidden
            // ones. With three visible and two hidden rows, the visible columns get 0, 1 and 2,
            // and the hidden ones get 3 and 4.
            int ordinal = 0;
            bool multipleSchemas = connection.uR(DbOptions.SupportsMultipleSchemas);
            bool multipleCatalogs = connection.uR(DbOptions.SupportsMultipleCatalogs);
            bool normalizeSchema = connection.Xb("Normalizeschema", false);
            // These start as the connection's names and are updated by rows, so a row without
            // BaseCatalogName, BaseSchemaName or TableName inherits the value set by an earlier
            // row.
            string catalogName = connection.GetCatalogName();
            string schemaName = connection.GetSchemaName();
            for (int j = 0; j < columnList.CountItems(); ++j)
            {
                ResultRow row = columnList.GetItem(j);
                string dataTypeName = row.uT("DataTypeName");
                // DataTypeName wins. SystemDataType is used only when DataTypeName is null or
                // empty, and the chosen value then goes through MapIgnoredType.
                string dataType = Utilities.IsNullOrEmpty(dataTypeName) ? row.uT("SystemDataType") : dataTypeName;
                dataType = MapIgnoredType(dataType);
                string references = row.uT("References");
                bool hasReference = !Utilities.IsNullOrEmpty(references);
                bool isKey = Utilities.ParseBoolStrict(row.uT("IsKey"), false);
                bool isReadOnly = Utilities.ParseBoolStrict(row.uT("IsReadOnly"), false);
                bool isDbGenerated = Utilities.ParseBoolStrict(row.uT("IsDBGenerated"), false);
                bool isAutoIncrement = Utilities.ParseBoolStrict(row.uT("IsAutoIncrement"), false);
                string scale = row.uT("NumericScale");
                if (scale == null)
                {
                    scale = row.uT("NumericScale");
                }
                if (scale == null)
                {
                    scale = row.uT("decimal_digits");
                }
                if (scale == null)
                {
                    scale = row.uT("scale");
                }
                int typeCode = SqlMetadataHelper.MapSqlTypeToCode(dataType);
                // Key and referencing columns are flagged to ComputeColumnSizes, whose array
                // supplies size, precision and scale at indexes 0, 1 and 2.
                int[] sizes = SqlMetadataHelper.ComputeColumnSizes(connection, typeCode, row.uT("ColumnSize"), scale, isKey || hasReference);
                int columnSize = sizes[0];
                int precision = sizes[1];
                int numericScale = sizes[2];
                string nullable = row.uT("IsNullable");
                if (nullable == null)
                {
                    nullable = row.uT("is_nullable");
                }
                // Nullability defaults to the opposite of IsKey, so a key column without
                // IsNullable is non-nullable. IsOwnedByDB defaults to IsReadOnly for keys and to
                // false otherwise.
                bool isNullable = Utilities.ParseBoolStrict(nullable, !isKey);
                bool isOwnedByDb = Utilities.ParseBoolStrict(row.uT("IsOwnedByDB"), isKey ? isReadOnly : false);
                bool isHidden = Utilities.ParseBoolStrict(row.uT("IsHidden"), false);
                // With Normalizeschema on, a visible row becomes hidden when its Normalized value
                // is non-empty and ParseBoolStrict returns false for it with true as the default.
                // An empty value keeps the row visible.
                if (!isHidden && normalizeSchema)
                {
                    string normalized = row.uT("Normalized");
                    if (!(Utilities.IsNullOrEmpty(normalized) || Utilities.ParseBoolStrict(normalized, true)))
                    {
                        isHidden = true;
                    }
                }
                // GetColumnsFromScript passes returnHidden true, so hidden columns are kept on
                // that path.
                if (!returnHidden && isHidden)
                {
                    continue;
                }
                string columnName = row.uT("ColumnName");
                if (multipleSchemas || multipleCatalogs)
                {
                    if (row.uT("BaseCatalogName") != null)
                    {
                        catalogName = row.uT("BaseCatalogName");
                    }
                    if (multipleSchemas && row.uT("BaseSchemaName") != null)
                    {
                        schemaName = row.uT("BaseSchemaName");
                    }
                }
                if (row.uT("TableName") != null)
                {
                    tableName = row.uT("TableName");
                }
                if (row.uT("ColumnName") != null)
                {
                    columnName = row.uT("ColumnName");
                }
                // When connection.LV() is true, column and table names are upper-cased with the
                // current culture. The upper-cased table name then carries over to later rows.
                if (connection.LV())
                {
                    columnName = columnName?.ToUpper();
                    tableName = tableName?.ToUpper();
                }
                // Hidden columns take 0 and do not advance ordinal; visible columns take the next
                // ordinal.
                int columnIndex = isHidden ? 0 : ordinal++;
                int binaryType = SqlMetadataHelper.GetBinaryEncoding(dataType);
                string description = row.uT("Description");
                EnsureColumnAttributeNames();
                // Fields already mapped to constructor arguments are left out of the attribute
                // list.
                ItemList<string> attributes = GetAttributes(row, columnAttributeNames);
                if (isHidden)
                {
                    // Hidden columns are built with ordinal 0 here and get their real ordinal when
                    // copied after the loop.
                    ColumnInfo hiddenColumn = new ColumnInfo(0, catalogName, schemaName, tableName, columnName, typeCode, binaryType, columnSize, precision, numericScale, isDbGenerated, isOwnedByDb, isHidden, isNullable, isReadOnly, isKey, isAutoIncrement, description, references, attributes);
                    hiddenColumns.Add(hiddenColumn);
                }
                else
                {
                    ColumnInfo column = new ColumnInfo(columnIndex++, catalogName, schemaName, tableName, columnName, typeCode, binaryType, columnSize, precision, numericScale, isDbGenerated, isOwnedByDb, isHidden, isNullable, isReadOnly, isKey, isAutoIncrement, description, references, attributes);
                    columns.Add(column);
                }

            }

            foreach (ColumnInfo hidden in hiddenColumns)
            {
                // CreateFrom copies the hidden column with the next ordinal after the visible
                // ones; every other value is taken from the original.
                ColumnInfo column = ColumnInfo.CreateFrom(hidden,
                    ordinal++,
                    hidden.GetCatalogName(),
                    hidden.GetSchemaName(),
                    hidden.GetTableName(),
                    hidden.GetTableAlias(),
                    hidden.GetColumnName(),
                    hidden.GetColumnAlias(),
                    hidden.GetDataType(),
                    hidden.GetBinaryDataType(),
                    hidden.GetColumnSize(),
                    hidden.GetPrecision(),
                    hidden.GetScale(),
                    hidden.GetIsDbGenerated(),
                    hidden.GetIsOwnedByDB(),
                    hidden.GetIsHidden(),
                    hidden.GetIsNullable(),
                    hidden.GetIsReadonly(),
                    hidden.GetIsKey(),
                    hidden.GetIsAutoIncrement(),
                    hidden.GetDescription(),
                    hidden.GetReference());
                columns.Add(column);
            }

            // Visible columns come first in script order, followed by hidden columns in script
            // order.
            return columns.ToArrayOf(typeof(ColumnInfo));
        }


        private ColumnInfo[] GetColumnsFromScript(string catalog, string schema, string tableName)
        {
            // Starts empty, so when connection.Lp() is true and the query is skipped,
            // BuildColumnInfos receives no rows and returns an empty array rather than null.
            ItemList<ResultRow> rows = new ItemList<ResultRow>();
            string scriptName = "sys_tablecolumns.rsd";
            // Returns null only when the script is unavailable, which lets GetColumns ask the next
            // layer.
            if (Utilities.FileExists(Utilities.CombinePath(connection.Lu(), scriptName)) || GetSchemaInfo().Ri(scriptName))
            {
                string location = Utilities.CombinePath(connection.Lu(), scriptName);
                PropertyMap inputs = new PropertyMap();
                // Each filter input is sent only when its argument is non-null.
                if (tableName != null)
                    inputs.ReplaceValue("TableName", tableName);
                if (catalog != null)
                    inputs.ReplaceValue("CatalogName", catalog);
                if (schema != null)
                    inputs.ReplaceValue("SchemaName", schema);
                if (rows.CountItems() == 0 && !connection.Lp())
                {
                    try
                    {
                        rows = CreateQueryResult(null, null, 0, location, inputs, 0, AccessMode.Read);
                    }
                    catch (DetailedException ex)
                    {
                        if (connection.Xv(DbOptions.CaseSensitive, false) && Utilities.EqualsIgnoreCase("404", ex.GetContext()))
                        {
                            throw ErrorFactory.W(ex.GetContext(), ex.GetMessage() + "\r\nHint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case.", ex, ProviderMetadata.DataSourceName);
                        }
                        throw;
                    }
                }

                // Hidden columns are included in the result.
                return BuildColumnInfos(tableName, rows, true);
            }

            return null;
        }

        ///<summary>
        ///Gets a list of tables available.
        ///</summary>
        private TableInfo[] GetTablesFromScript(string catalog, string schema, string tableName, TableKind tableKind)
        {
            string scriptName;
            string tableType;
            // Views use sys_views.rsd and type VIEW; every other TableKind uses sys_tables.rsd and
            // type TABLE.
            if (tableKind == TableKind.View)
            {
                scriptName = "sys_views.rsd";
                tableType = "VIEW";
            }
            else
            {
                scriptName = "sys_tables.rsd";
                tableType = "TABLE";
            }
            if (Utilities.FileExists(Utilities.CombinePath(connection.Lu(), scriptName)) || GetSchemaInfo().Ri(scriptName))
            {
                string location = Utilities.CombinePath(connection.Lu(), scriptName);
                PropertyMap inputs = new PropertyMap();
                if (catalog != null) inputs.ReplaceValue("CatalogName", catalog);
                if (schema != null) inputs.ReplaceValue("SchemaName", schema);
                if (tableName != null) inputs.ReplaceValue("TableName", tableName);
                ItemList<ResultRow> rows = null;
                ItemList<TableInfo> tables = new ItemList<TableInfo>();
                if (rows == null || rows.CountItems() < 1)
                {
                    try
                    {
                        rows = CreateQueryResult(null, null, 0, location, inputs, 0, AccessMode.Read);
                    }
                    catch (DetailedException ex)
                    {
                        if (connection.Xv(DbOptions.CaseSensitive, false) && Utilities.EqualsIgnoreCase("404", ex.GetContext()))
                        {
                            throw ErrorFactory.W(ex.GetContext(), ex.GetMessage() + "\r\nHint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case.", ex, ProviderMetadata.DataSourceName);
                        }
                        throw;
                    }
                }
                PropertyMap skipGetDeleted = new PropertyMap();
                // The ReplicationSkipGetDeleted setting lists table names whose SupportGetDeleted
                // is forced off. They are stored lower-cased as map keys.
                string[] skipTables = ProviderConfiguration.ConfigReader.GetConfigAsStringArray(DbOptions.ReplicationSkipGetDeleted);
                foreach (string skipTable in skipTables)
                {
                    skipGetDeleted.ReplaceValue(skipTable.ToLower(), true);
                }
                using (SourceEnumerator<ResultRow> enumerator = rows.GetTypedEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        ResultRow row = enumerator.get_Current();
                        string catalogName = row.uT("BaseCatalogName");
                        string schemaName = row.uT("BaseSchemaName");
                        string name = row.uT("TableName");
                        string description = row.uT("Description");
                        bool isHidden = Utilities.ParseBoolStrict(row.uT("IsHidden"), false);
                        // Same filter as in GetProcedures: a null requested or row value matches
                        // anything.
                        bool catalogMatches = catalog == null || catalogName == null || StringSlicer.t(catalog, catalogName);
                        bool schemaMatches = schema == null || schemaName == null || StringSlicer.t(schema, schemaName);
                        if (catalogMatches && schemaMatches)
                        {
                            // SupportGetDeleted defaults to true when the row omits it. A table
                            // named in the skip list, compared by lower-cased name, is turned off;
                            // for example, skip entry Orders and row orders give false.
                            bool supportGetDeleted = Utilities.ParseBoolStrict(row.uT("SupportGetDeleted"), true);
                            if (supportGetDeleted)
                            {
                                string key = Utilities.ToLowerInvariant(name);
                                if (skipGetDeleted.ContainsKey(key))
                                {
                                    supportGetDeleted = false;
                                }
                            }
                            // The final value is passed to row.Tn under SupportGetDeleted before
                            // GetAttributes reads the row's fields.
                            row.Tn("SupportGetDeleted", supportGetDeleted ? "true" : "false");
                            ItemList<string> attributes = GetAttributes(row, null);
                            // isHidden is stored on the TableInfo; hidden rows are not filtered
                            // out.
                            tables.Add(new TableInfo(GetCatalogOrDefault(catalogName), GetSchemaOrDefault(schemaName), name, tableType, null, description, isHidden, attributes));
                        }
                    }
                }
                // Returns an empty array when no row passes the filters, which still blocks the
                // next-layer fallback in GetTables and GetViews.
                return tables.ToArrayOf(typeof(TableInfo));
            }
            return null;
        }

        ///<summary>
        ///Executes the sys_table_create operation.
        ///</summary>
        ///<returns>the result as a result set.</returns>
        private ResultSetBase2 CreateTable(SQLQuery query)
        {
            EvdeFen.Sql.SqlParser sqlParser = query.GetQuery();
            string scriptName = "sys_tables.rsd";
            string location = Utilities.CombinePath(connection.Lu(), scriptName);
            // A null return is not an error: ExecuteQuery then passes the statement to the next
            // layer.
            FileHandle file = new FileHandle(location);
            if (!(file.IsPresent() || this.GetSchemaInfo().Ri(scriptName)))
            {
                return null;
            }
            EvdeFen.Sql.SqlCreateTableStatement statement = sqlParser.GetCreateTable();
            PropertyMap inputs = new PropertyMap();
            // Both the table name and the original SQL text are sent, together with one list per
            // column property from AddColumnDefinitions.
            inputs.ReplaceValue("table", statement.GetTableName());
            inputs.ReplaceValue("query", sqlParser.GetOriginal());
            AddColumnDefinitions(inputs, statement.GetColumnDefinitions(), false);
            bool handled = false;
            // When connection.uc returns true for create, the method-support and existence checks
            // are skipped and the script runs directly.
            if (connection.uc("create"))
            {
                handled = true;
            }
            if (!handled)
            {
                // Reads the first row that LoadSchemaRows returns for sys_tables.rsd. Its
                // info:methods text must contain post, compared after lower-casing, for CREATE
                // TABLE to be allowed.
                ResultRow info = this.LoadSchemaRows(scriptName, true).GetItem(0);
                string methods = info.uT("info:methods");
                if (methods == null || !methods.ToLower().Contains("post"))
                {
                    throw ErrorFactory.O("ExecuteException", "The query cannot be executed: [CREATE TABLE] is not supported.");
                }
                // The existence lookup passes only the table name, with null catalog and schema.
                // Any match counts as existing.
                TableInfoCollection existing = connection.s(null, null, statement.GetTableName());
                if (existing.y() > 0)
                {
                    // IF NOT EXISTS turns an existing table into an empty result instead of an
                    // error.
                    if (statement.GetCreateIfNotExists())
                    {
                        return new EmptyResultSet2();
                    }
                    throw ErrorFactory.O("ExecuteException", "The table [{0}] already exists.",
                            statement.GetTableName());
                }
            }
            // The statement is wrapped in a new SQLQuery with command type 1, and the script is
            // named directly rather than by its combined location. 1 is passed as the operation
            // argument.
            CreateQueryResult(new SQLQuery(sqlParser, 1, null, null), null, 0, scriptName, inputs, 1, AccessMode.Write);
            // Reports a row count of 0 regardless of what the script did.
            return new RowCountResultSet(0);
        }


        ///<summary>
        ///Executes the sys_table_drop operation.
        ///</summary>
        ///<returns>the result as a result set.</returns>
        private ResultSetBase2 DropTable(SQLQuery query)
        {
            EvdeFen.Sql.SqlParser sqlParser = query.GetQuery();
            string scriptName = "sys_tables.rsd";
            string location = Utilities.CombinePath(connection.Lu(), scriptName);
            FileHandle file = new FileHandle(location);
            // As in CreateTable, a null return hands the DROP to the next layer.
            if (!(file.IsPresent() || this.GetSchemaInfo().Ri(scriptName)))
            {
                return null;
            }
            EvdeFen.Sql.SqlDropStatement statement = sqlParser.GetDrop();
            PropertyMap inputs = new PropertyMap();
            inputs.ReplaceValue("table", statement.GetTableName());
            inputs.ReplaceValue("query", sqlParser.GetOriginal());
            bool handled = false;
            // When connection.uc returns true for drop, the checks below are skipped.
            if (connection.uc("drop"))
            {
                handled = true;
            }
            if (!handled)
            {
                ResultRow info = this.LoadSchemaRows(scriptName, true).GetItem(0);
                string methods = info.uT("info:methods");
                // DROP requires delete in the methods text, where CREATE requires post.
                if (methods == null || !methods.ToLower().Contains("delete"))
                {
                    throw ErrorFactory.O("ExecuteException", "The query cannot be executed: [DROP TABLE] is not supported.");
                }
                EvdeFen.Sql.SqlTable table = statement.GetTable();
                // Unlike CreateTable, the lookup uses the parsed catalog, schema and name.
                TableInfoCollection existing = connection.s(table.GetCatalog(), table.GetSchema(), table.GetName());
                if (!(existing.y() > 0))
                {
                    // IF EXISTS turns a missing table into an empty result.
                    if (statement.GetDropIfExist())
                    {
                        return new EmptyResultSet2();
                    }
                    throw ErrorFactory.O("ExecuteException", "The table [{0}] does not exist.",
                            statement.GetTableName());

                }
            }
            // Same call shape as CreateTable, but with 3 as the operation argument.
            CreateQueryResult(new SQLQuery(sqlParser, 1, null, null), null, 0, scriptName, inputs, 3, AccessMode.Write);
            return new RowCountResultSet(0);
        }


        ///<summary>
        ///Executes the sys_table_alter operation.
        ///</summary>
        ///<returns>the result as a result set.</returns>
        private ResultSetBase2 AlterTable(SQLQuery query)
        {
            EvdeFen.Sql.SqlParser sqlParser = query.GetQuery();
            string scriptName = "sys_tables.rsd";
            string location = Utilities.CombinePath(connection.Lu(), scriptName);
            FileHandle file = new FileHandle(location);
            // As in CreateTable, a null return hands the ALTER to the next layer.
            if (!(file.IsPresent() || this.GetSchemaInfo().Ri(scriptName)))
            {
                return null;
            }
            EvdeFen.Sql.SqlAlterTableStatement statement = sqlParser.GetAlterTable();
            PropertyMap inputs = new PropertyMap();
            inputs.ReplaceValue("table", statement.GetTableName());
            inputs.ReplaceValue("query", sqlParser.GetOriginal());
            EvdeFen.Sql.AlterTableAction action = statement.GetAlterTableAction();
            // Only ADD, ALTER and DROP COLUMN set alteroption; any other option sends the query
            // without it.
            switch (action.GetAlterOption())
            {
                case EvdeFen.Sql.SqlAlterOptions.ADD_COLUMN:
                    {
                        inputs.ReplaceValue("alteroption", "ADD COLUMN");
                        break;
                    }
                case EvdeFen.Sql.SqlAlterOptions.ALTER_COLUMN:
                    {
                        inputs.ReplaceValue("alteroption", "ALTER COLUMN");
                        break;
                    }
                case EvdeFen.Sql.SqlAlterOptions.DROP_COLUMN:
                    {
                        inputs.ReplaceValue("alteroption", "DROP COLUMN");
                        break;
                    }
            }
            // The third argument is true only for DROP COLUMN; column definitions are added either
            // way.
            AddColumnDefinitions(inputs, action.GetColumnDefinitions(), action.GetAlterOption() == SqlAlterOptions.DROP_COLUMN);
            bool handled = false;
            if (connection.uc("alter"))
            {
                handled = true;
            }
            if (!handled)
            {
                ResultRow info = this.LoadSchemaRows(scriptName, true).GetItem(0);
                string methods = info.uT("info:methods");
                // ALTER requires merge in the methods text.
                if (methods == null || !methods.ToLower().Contains("merge"))
                {
                    throw ErrorFactory.O("ExecuteException", "The query cannot be executed: [ALTER TABLE] is not supported.");
                }
                EvdeFen.Sql.SqlTable table = statement.GetTable();
                TableInfoCollection existing = connection.s(table.GetCatalog(), table.GetSchema(), table.GetName());
                if (!(existing.y() > 0))
                {
                    // HasIfExists lets an ALTER on a missing table return an empty result.
                    if (statement.HasIfExists())
                    {
                        return new EmptyResultSet2();
                    }
                    throw ErrorFactory.O("ExecuteException", "The table [{0}] does not exist.",
                            statement.GetTableName());
                }
            }
            // 2 is the operation argument here.
            CreateQueryResult(new SQLQuery(sqlParser, 1, null, null), null, 0, scriptName, inputs, 2, AccessMode.Write);
            return new RowCountResultSet(0);
        }


        ///<summary>
        /// Converts sqlColumnDefinitions to entries of a property map
        /// <param name="inputs">a property map</param>
        /// <param name="columnDefinitions">a SqlCollection of SqlColumnDefinition</param>
        ///</summary>
        private static void AddColumnDefinitions(PropertyMap inputs, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition> columnDefinitions, bool valuesOnly)
        {
            // A null collection leaves inputs untouched, so no column keys are sent.
            if (columnDefinitions != null)
            {
                // Nine parallel lists hold one entry per column at the same position in each. For
                // columns id INT key and name VARCHAR, columnname is [id, name] and iskey is
                // [true, false].
                ItemList<string> columnNames = new ItemList<string>();
                ItemList<string> dataTypes = new ItemList<string>();
                ItemList<string> providerDataTypes = new ItemList<string>();
                ItemList<string> keys = new ItemList<string>();
                ItemList<string> columnSizes = new ItemList<string>();
                ItemList<string> scales = new ItemList<string>();
                ItemList<string> nullables = new ItemList<string>();
                ItemList<string> defaults = new ItemList<string>();
                ItemList<string> autoIncrements = new ItemList<string>();
                using (EvdeFen.Sql.SqlCollectionEnum<EvdeFen.Sql.SqlColumnDefinition> enumerator = columnDefinitions.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        EvdeFen.Sql.SqlColumnDefinition definition = enumerator.Current;
                        columnNames.Add(definition.ColumnName);
                        dataTypes.Add(definition.DataType);
                        providerDataTypes.Add(definition.ProviderDataType);
                        keys.Add(definition.IsKey ? "true" : "false");
                        columnSizes.Add(definition.ColumnSize);
                        scales.Add(definition.Scale);
                        nullables.Add(definition.IsNullable ? "true" : "false");
                        defaults.Add(definition.DefaultValue);
                        autoIncrements.Add(definition.AutoIncrement);
                    }
                }
                // Each list is stored whole under its lower-case key, not joined into a single
                // text value.
                inputs.ReplaceValue("columnname", columnNames);
                inputs.ReplaceValue("datatype", dataTypes);
                inputs.ReplaceValue("rsbdatatype", providerDataTypes);
                inputs.ReplaceValue("iskey", keys);
                inputs.ReplaceValue("columnsize", columnSizes);
                inputs.ReplaceValue("scale", scales);
                inputs.ReplaceValue("isnullable", nullables);
                inputs.ReplaceValue("columndefault", defaults);
                inputs.ReplaceValue("autoincrement", autoIncrements);
            }
        }


        ///<summary>
        ///Gets the indexer properties as a property map.
        ///</summary>
        ///<returns>the indexer properties as a property map.</returns>
        private static PropertyMap GetIndexerProperties(ResultRow row)
        {
            PropertyMap properties = new PropertyMap();
            // Copies every field name from row.dl() whose row.TX(name, 0) value is not null; TX is
            // called twice for each kept field.
            string[] names = row.dl();
            for (int i = 0; i < names.Length; ++i)
            {
                string name = names[i];
                if (row.TX(name, 0) != null)
                {
                    properties.ReplaceValue(name, row.TX(name, 0));
                }
            }
            return properties;
        }


        ///<summary>
        ///Gets the attributes as a Parameter list. The attributes
        ///ignoreSet are not included in the return parameter set.
        ///</summary>
        ///<param name="row">the object to harvest the properties from</param>
        ///<param name="ignoreSet">the attribute names to ignore. May be null</param>
        ///<returns>The collection of parameters minus the ignored attributes</returns>
        private static ItemList<string> GetAttributes(ResultRow row, string[] ignoreSet)
        {
            // Field names come from the keys of row.dZ() when row.dS() is true and from row.dl()
            // otherwise. Both branches filter and pair the same way.
            if (row.dS())
            {
                System.Collections.Hashtable context = row.dZ();
                if (context.Count > 0)
                {
                    // Capacity is twice the field count because each kept field adds its name
                    // followed by its value, e.g. [IsKey, true, Description, text].
                    ItemList<string> attributes = new ItemList<string>(context.Count * 2);
                    foreach (string name in context.Keys)
                    {
                        bool ignored = false;
                        if (ignoreSet != null)
                        {
                            for (int i = 0; i < ignoreSet.Length; ++i)
                            {
                                // Ignore names match without case, so a row field isKey is skipped
                                // by IsKey in the set.
                                if (Utilities.EqualsIgnoreCase(ignoreSet[i], name))
                                {
                                    ignored = true;
                                    break;
                                }
                            }
                        }
                        if (ignored)
                        {
                            continue;
                        }
                        string value = row.TX(name, 0);
                        // Fields whose value is null are dropped entirely, name included.
                        if (value != null)
                        {
                            attributes.Add(name);
                            attributes.Add(value);
                        }
                    }
                    return attributes;
                }
            }
            else
            {
                string[] names = row.dl();
                if (names.Length > 0)
                {
                    ItemList<string> attributes = new ItemList<string>(names.Length * 2);
                    foreach (string name in names)
                    {
                        bool ignored = false;
                        if (ignoreSet != null)
                        {
                            for (int i = 0; i < ignoreSet.Length; ++i)
                            {
                                if (Utilities.EqualsIgnoreCase(ignoreSet[i], name))
                                {
                                    ignored = true;
                                    break;
                                }
                            }
                        }
                        if (ignored)
                        {
                            continue;
                        }
                        string value = row.TX(name, 0);
                        if (value != null)
                        {
                            attributes.Add(name);
                            attributes.Add(value);
                        }
                    }
                    return attributes;
                }
            }
            // Null is returned when the row has no fields at all. A row whose fields are all
            // ignored or null gives an empty list instead.
            return null;
        }


        ///<summary>
        ///Initializes the names of the column attributes that are handled explicitly.
        ///</summary>
        private static void EnsureColumnAttributeNames()
        {
            // Filled once on the first call and then reused by every later BuildColumnInfos call.
            if (columnAttributeNames == null)
            {
                // Only names on this list are removed from column attributes. SystemDataType,
                // is_nullable and Normalized are read in BuildColumnInfos but still appear as
                // attributes.
                columnAttributeNames = new string[] { "IsKey", "IsReadOnly", "IsDBGenerated", "IsAutoIncrement", "NumericScale", "ColumnSize",
                    "IsNullable", "TableName", "IsOwnedByDB", "IsHidden", "ColumnName", "BaseCatalogName", "BaseSchemaName",
                    "Description", "References", "DataTypeName", "decimal_digits", "scale" };
            }
        }


        ///<summary>
        ///Generates the schema file for the specified table.
        ///</summary>
        private void GenerateSchemaFile(string catalog, string schema, string tableName)
        {
            string scriptName = "CreateSchema";
            // The generated file is named after the table, e.g. table Orders gives Orders.rsd
            // under the connection.Lu() path.
            string fileName = tableName + ".rsd";
            try
            {
                // When GetColumnMetadataSource reports LoadResult.Normalized for the table, no
                // file is generated. Exceptions from this check are swallowed so generation still
                // goes ahead.
                LoadResult state = SqlMetadataHelper.GetColumnMetadataSource(connection.Lu(), this.GetSchemaInfo(), tableName);
                if (state == LoadResult.Normalized)
                {
                    return;
                }
            }
            catch (Exception)
            {
            }
            PropertyMap inputs = new PropertyMap();
            string fileNameKey = "FileName";
            inputs.ReplaceValue("TableName", tableName);
            inputs.ReplaceValue(fileNameKey, Utilities.CombinePath(connection.Lu(), fileName));
            // Schema and catalog inputs are sent only when their multiple-schema or
            // multiple-catalog option is on. An empty value is replaced by the connection's schema
            // or catalog property.
            if (connection.uR(DbOptions.SupportsMultipleSchemas))
            {
                if (Utilities.IsNullOrEmpty(schema))
                {
                    schema = connection.GetConnectionProperty("schema");
                }
                inputs.ReplaceValue("SchemaName", schema);
            }
            if (connection.uR(DbOptions.SupportsMultipleCatalogs))
            {
                if (Utilities.IsNullOrEmpty(catalog))
                {
                    catalog = connection.GetConnectionProperty("catalog");
                }
                inputs.ReplaceValue("CatalogName", catalog);
            }
            try
            {
                // GenerateSchemaFilesSetting.x() is paired with K() in the finally block, so K
                // runs even when the script fails.
                DataAccessBase2.GenerateSchemaFilesSetting.x();
                // Runs CreateSchema.mirorel in write mode with 1 as the operation argument.
                CreateQueryResult(null, null, 0, scriptName + ".mirorel", inputs, 1, AccessMode.Write);
            }
            catch (Exception ex)
            {
                // Failures are passed to connection.Xk and not thrown, so one table's failure does
                // not stop GenerateSchemaFiles from moving on to the next.
                connection.Xk(Utilities.GetExceptionMessage(ex), 0);
            }
            finally
            {
                DataAccessBase2.GenerateSchemaFilesSetting.K();
            }
        }


        private void GenerateSchemaFiles(string catalog, string schema)
        {
            // Both start empty, so a failed lookup leaves nothing to iterate over.
            TableInfo[] tables = new TableInfo[] { };
            TableInfo[] views = new TableInfo[] { };

            try
            {
                // Tables and views come from the connection rather than from this layer's own
                // methods. A failure in one lookup is passed to connection.Xk, and the other
                // lookup is still tried.
                tables = connection.GetTables(catalog, schema, null);
            }
            catch (Exception ex)
            {
                connection.Xk(ex, 0);
            }

            try
            {
                views = connection.GetViews(catalog, schema, null);
            }
            catch (Exception ex)
            {
                connection.Xk(ex, 0);
            }

            for (int i = 0; i < tables.Length; ++i)
            {
                TableInfo table = tables[i];
                // Only entries whose type is exactly TABLE, compared invariantly, get a file;
                // other types in the list are skipped.
                if (Utilities.EqualsInvariant("TABLE", table.GetTableType()))
                {
                    this.GenerateSchemaFile(table.GetCatalogName(), table.GetSchemaName(), table.GetTableName());
                }
            }

            // Views are processed after all tables, so table files are attempted first.
            for (int i = 0; i < views.Length; ++i)
            {
                TableInfo view = views[i];
                // Only entries typed exactly VIEW get a file.
                if (Utilities.EqualsInvariant("VIEW", view.GetTableType()))
                {
                    this.GenerateSchemaFile(view.GetCatalogName(), view.GetSchemaName(), view.GetTableName());
                }
            }
        }
    }
}
