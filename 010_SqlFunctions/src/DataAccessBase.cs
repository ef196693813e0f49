using EvdeFen.Sql;
using System;

namespace SqlFunctions
{
    /// <summary>
    /// Base JDBC data access implementing generic functionalities.
    /// </summary>
    internal abstract class DataAccessBase : EvdeFen.Sql.IDataAccess
    {
        /// <summary>
        /// Guards against re-entry: building a schema calls back into this class, for example
        /// through GetTables, and would otherwise start generation again.
        /// </summary>
        private bool generatingSchema;
        /// <summary>
        /// Schema cache file saver class.
        /// </summary>
        private MetadataResolver metadataResolver;
        /// <summary>
        /// Parent connection object.
        /// </summary>
        private DataConnection connection;
        
        public abstract CatalogInfo[] GetCatalogs();
        public abstract SchemaInfo[] GetSchemas(string catalogName);
        public abstract TableInfo[] GetTables(string catalogName, string schemaName, string tableName, string[] tableTypes);
        public abstract SpInfo[] GetProcedures(string catalogName, string schemaName, string procedureName);
        public abstract SpParameterInfo[] GetProcedureParameters(string catalogName, string schemaName, string procedureName);
        public abstract IDataStatement CreateStatement(SQLQuery query);
        public abstract PreparedResult PrepareQuery(IDataStatement stmt);
        public abstract IResultSet ExecuteQuery(IDataStatement stmt, QueryParameterCollection parameters, int maxRows);
        public abstract void TestConnection();
        public abstract void Disconnect();
        public abstract IDataAccess GetNext();

        /// <summary>
        /// Sets the connection from which this
        /// DataAccess instance is created.
        /// </summary>
        /// <param name="connection"></param>
        public virtual void SetConnection(EvdeFen.Sql.IDataConnection connection)
        {
            if (connection is DataConnection parent)
            {
                this.connection = parent;
            }
        }

        /// <summary>
        /// Returns columns of specified table.
        /// </summary>
        /// <param name="catalogName">Catalog name.</param>
        /// <param name="schemaName">Schema name.</param>
        /// <param name="tableName">Table name.</param>
        /// <returns>List of available columns.</returns>
        public virtual ColumnInfo[] GetColumns(string catalogName, string schemaName, string tableName)
        {
            // get schema 

            if (!this.generatingSchema)
            {
                bool needsFinallyClose = false;

                try {
                    this.generatingSchema = true;

                    string generateSchemaFiles = this.connection.GetConnectionProperty("GenerateSchemaFiles");
                    // Read as a boolean here, while Connect reads the same property as text and
                    // parses it; a value that cannot be parsed may act differently in the two
                    // paths.
                    bool ignoreOnStartOnce = this.connection.GetBoolProperty("_ignore_generateschemafiles", false);

                    // Only the "OnUse" mode generates a schema file for the requested table on
                    // this call.
                    if (StringUtil.st("OnUse", generateSchemaFiles) && !ignoreOnStartOnce)
                    {
                        // W and P bracket the generation; needsFinallyClose makes sure P runs only
                        // when W ran.
                        DataAccessBase3.GenerateSchemaFilesOption.W();

                        needsFinallyClose = true;

                        GetSchemaAndValidate(catalogName, schemaName, tableName);
                    }
                }
                finally {
                    if (needsFinallyClose)
                    {
                        DataAccessBase3.GenerateSchemaFilesOption.P();
                    }
                    this.generatingSchema = false;
                }
            }

            // Always returns an empty array; any columns come from overriding classes.
            ColumnInfo[] columns = new ColumnInfo[0];
            return columns;
        }

        /// <summary>
        /// Returns foreign keys of specified object.
        /// </summary>
        /// <param name="catalogName">Catalog name.</param>
        /// <param name="schemaName">Schema name.</param>
        /// <param name="tableName">Table name.</param>
        /// <param name="type">Foreign key type.</param>
        /// <returns>List of available foreign keys.</returns>
        public virtual ForeignKeyInfo[] GetForeignKeys(string catalogName, string schemaName, string tableName, int type)
        {
            ForeignKeyInfo[] foreignKeys = null;
            return foreignKeys;
        }
        /// <summary>
        /// Returns indexes of specified table.
        /// </summary>
        /// <param name="catalogName">Catalog name.</param>
        /// <param name="schemaName">Schema name.</param>
        /// <param name="tableName">Table name.</param>
        /// <returns>List of available indexes.</returns>
        public virtual EvdeFen.Sql.IndexInfo[] GetIndexes(string catalogName, string schemaName, string tableName)
        {
            EvdeFen.Sql.IndexInfo[] indexes = new IndexInfo[0];
            return indexes;
        }

        
        /// <summary>
        /// Called when connection starts.
        /// </summary>
        public virtual void Connect()
        {
            if (!this.generatingSchema)
            {
                bool needsFinallyClose = false;
                try {
                    this.generatingSchema = true;
                    string generateSchemaFiles = this.connection.GetConnectionProperty("GenerateSchemaFiles");
                    string ignoreOnStartOnceStr = this.connection.GetConnectionProperty("_ignore_generateschemafiles");
                    bool ignoreOnStartOnce = StringUtil.su(ignoreOnStartOnceStr, false);
                    // In the "OnStart" mode schema files are generated for every table and view
                    // when the connection starts.
                    if (StringUtil.st("OnStart", generateSchemaFiles) && !ignoreOnStartOnce)
                    {
                        DataAccessBase3.GenerateSchemaFilesOption.W();
                        needsFinallyClose = true;
                        // With multiple schemas, every schema in the catalog is processed, each
                        // with the catalog name that the schema reports.
                        if (this.connection.GetBoolOption(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas, false))
                        {
                            EvdeFen.Sql.SchemaInfo[] schemas = this.GetSchemas(this.connection.GetCatalogName());
                            foreach (EvdeFen.Sql.SchemaInfo schema in schemas)
                            {
                                string catalog = schema.GetCatalogName();
                                GetSchemaAndValidate(catalog, schema.GetSchemaName());
                            }
                        }
                        else
                        {
                            GetSchemaAndValidate(this.connection.GetCatalogName(), this.connection.GetSchemaName());
                        }
                    }
                }
                finally {
                    if (needsFinallyClose)
                    {
                        DataAccessBase3.GenerateSchemaFilesOption.P();
                    }
                    this.generatingSchema = false;
                }
            }
        }

        /// <summary>
        /// Returns the AutoCommit value as a boolean.
        /// </summary>
        /// <returns>The AutoCommit value.</returns>
        public bool GetAutoCommit()
        {
            // not supported

            bool autoCommit = false; /* default */
            return autoCommit;
        }
        /// <summary>
        /// Sets the AutoCommit mode to the specified boolean value.
        /// </summary>
        /// <param name="autoCommit">The new AutoCommit value.</param>
        public void SetAutoCommit(bool autoCommit)
        {
            // not supported
        }
        /// <summary>
        /// Prepare the active connection for a new transaction.
        /// </summary>
        public void BeginTransaction()
        {
            // not supported
        }
        /// <summary>
        /// Commit the current transaction.
        /// </summary>
        public void CommitTransaction()
        {
            // not supported
        }
        /// <summary>
        /// Rollback the current transaction.
        /// </summary>
        public void RollbackTransaction()
        {
            // not supported
        }

        /// <summary>
        /// Returns the current transaction isolation level.
        /// </summary>
        /// <returns></returns>
        public int GetIsolationLevel()
        {
            // not supported

            int isolationLevel = 0;
            return isolationLevel;
        }

        /// <summary>
        /// Specifies the transaction level on the connection.
        /// </summary>
        /// <param name="level"></param>
        public void SetIsolationLevel(int level)
        {
            // not supported
        }

        /// <summary>
        /// Clear internals for reusing the connection
        /// </summary>
        public void Reset()
        {
            // Unused
        }

        public void CancelQuery(IDataStatement stmt)
        {
            // noop.
        }

        private void GetSchemaAndValidate(string catalogName, string schemaName, string tableName)
        {
            if (this.metadataResolver == null)
            {
                this.metadataResolver = new MetadataResolver(this.connection, this);
            }
            // filename without path
            string fileName = tableName + ".rsd";
            try
            {
                // A complete cached file means no regeneration; a failed check is logged and
                // generation goes ahead.
                FileStatus fileState = SqlSchemaHelper.GetColumnMetadataSource(this.connection.GetSchemaLocation(), this.metadataResolver.GetProvider(), tableName);
                // if file state complete, no regen.
                if (fileState == FileStatus.Complete)
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                this.connection.WriteLog(StringUtil.qD(ex), 0, "META", "Cache ");
            }
            ColumnCollection connProps = new ColumnCollection();
            
            connProps.o("FileName", StringUtil.h(this.connection.GetSchemaLocation(), fileName));
            if (catalogName != null)
            {
                connProps.o("CatalogName", catalogName);
            }
            if (schemaName != null)
            {
                connProps.o("SchemaName", schemaName);
            }
            if (tableName != null)
            {
                connProps.o("TableName", tableName);
            }
            try
            {
                // Runs the CreateSchema script with these properties; failures are logged and not
                // rethrown, so one bad table does not stop the other tables.
                this.GetAndSaveTableSchema(CreateSchemaTag + ".mirorel", connProps);
            }
            catch (Exception ex)
            {
                this.connection.WriteLog(StringUtil.qD(ex), 0, "META", "Cache ");
            }
        }

        private void GetSchemaAndValidate(string catalogName, string schemaName)
        {
            TableInfo[] tables = null;
            TableInfo[] views = null;
            try
            {
                // Tables and views are fetched separately, so a failure in one still lets the
                // other be processed.
                tables = this.GetTables(catalogName, schemaName, null, new string[] { "TABLE" });
            }
            catch (Exception ex)
            {
                this.connection.WriteLog(StringUtil.qD(ex), 0, "META", "Cache ");
            }
            try
            {
                views = this.GetTables(catalogName, schemaName, null, new string[] { "VIEW" });
            }
            catch (Exception ex)
            {
                this.connection.WriteLog(StringUtil.qD(ex), 0, "META", "Cache ");
            }

            // generate schema for all the tables and views.
            for (int i = 0; tables != null && i < tables.Length; i++)
            {
                TableInfo table = tables[i];
                // The reported type is checked again because the data source may return other
                // types than the one asked for.
                if (StringUtil.st("TABLE", table.GetTableType()))
                {
                    GetSchemaAndValidate(table.GetCatalogName(), table.GetSchemaName(), table.GetTableName());
                }
            }
            for (int i = 0; views != null && i < views.Length; i++)
            {
                TableInfo view = views[i];
                if (StringUtil.st("VIEW", view.GetTableType()))
                {
                    this.GetSchemaAndValidate(view.GetCatalogName(), view.GetSchemaName(), view.GetTableName());
                }
            }
        }

        private RecordList<IValueNode> GetAndSaveTableSchema(string useTableName, ColumnCollection props)
        {
            StatementContext2 context = new StatementContext2(null, null, null, 0, useTableName, 1, default(AccessMode), props);
            CommandBatch batch = new CommandBatch();
            IScriptContext scriptContext = this.metadataResolver.Execute(context, batch);
            try
            {
                string schemaPath = StringUtil.Ov(this.connection.GetSchemaLocation(), false);
                string restrictedTableName = StringUtil.v(scriptContext, useTableName);
                string restrictedSchemaName = StringUtil.a(scriptContext, useTableName);

                string script = this.metadataResolver.GetProvider().o(restrictedTableName);
                // An empty script means the object is not known; a warning is logged with the
                // allowed schema name added in front, and an empty list is returned.
                if (StringUtil.Xh(script))
                {
                    string fullNameToUse = restrictedSchemaName;
                    string datasetName = this.connection.GetAllowedSchemaName();

                    if (datasetName != null && datasetName.Length > 0)
                    {
                        fullNameToUse = datasetName + "." + fullNameToUse;
                    }
                    this.connection.WriteLog(LogMessages.Format("Invalid object name '{0}'", new object[] { fullNameToUse }), 2, "META", "Cache ");
                    return new RecordList<IValueNode>();
                }
                RequestContext requestContext = ((ItemCallHandler)scriptContext).GetContext();
                ScriptRunner runner = new ScriptRunner((string)null);
                requestContext.Jk().j = true;
                requestContext.Jk().K = this.connection.GetLocation();
                runner.ParseScript(schemaPath, restrictedTableName, script, null, null);
                runner.Run(requestContext);
            }
            catch (LogException)
            {
            }

            return batch.GetItems();
        }

        private static readonly string CreateSchemaTag = "CreateSchema";
    }
}
