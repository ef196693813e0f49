using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    /// This class returns metadata from cache.
    /// </summary>
    internal class CachingDataAccess : IDataAccess
    {
        /// <summary>
        /// The cast in the constructor requires a ConnectionBase; most metadata lookups call it
        /// without a null check, so a null connection only works for the pass-through members.
        /// </summary>
        private ConnectionBase connection = null;
        private IDataAccess next = null;
        private ILogger logger = null;

        /// <summary>
        /// Creates a CachingDataAccess instance with the specified IDataConnection and IDataAccess.
        /// </summary>
        /// <param name="connection">The IDataConnection.</param>
        /// <param name="access">The next IDataAccess.</param>
        public CachingDataAccess(IDataConnection connection, IDataAccess access)
        {
            this.connection = (ConnectionBase)connection;
            logger = (this.connection == null) ? null : this.connection.GetLogger();
            next = access;
        }

        /// <summary>
        /// Returns the DbOption.
        /// </summary>
        /// <returns>The DbOption.</returns>
        public DbOption GetDbOption()
        {
            return (connection.GetDbOptionDefinition());
        }

        /// <summary>
        /// Indicates current value of auto commit mode.
        /// </summary>
        /// <returns>Returns true if auto commit mode is ON. Returns false otherwise.</returns>
        public bool GetAutoCommit()
        {
            return (next != null) ? next.GetAutoCommit() : true;
        }

        /// <summary>
        /// Sets the new value for auto commit mode.
        /// </summary>
        /// <param name="autoCommit">Sets true to switch auto commit mode ON. Sets false to switch auto commit mode OFF.</param>
        public void SetAutoCommit(bool autoCommit)
        {
            if (next != null) { next.SetAutoCommit(autoCommit); }
        }
        
        /// <summary>
        /// Begins a transaction.
        /// </summary>
        public void BeginTransaction()
        {
            if (next != null) { next.BeginTransaction(); }
        }

        /// <summary>
        /// Commits the current transaction.
        /// </summary>
        public void CommitTransaction()
        {
            if (next != null) { next.CommitTransaction(); }
        }
        
        /// <summary>
        /// Rolls back the current transaction.
        /// </summary>
        public void RollbackTransaction()
        {
            if (next != null) { next.RollbackTransaction(); }
        }
        
        /// <summary>
        /// Indicates the transaction isolation level.
        /// </summary>
        /// <returns>The transaction isolation level.</returns>
        public int GetIsolationLevel()
        {
            return (next != null) ? next.GetIsolationLevel() : 0;
        }
        
        /// <summary>
        /// Sets the transaction isolation level.
        /// </summary>
        /// <param name="isoLevel">The transaction isolation level.</param>
        public void SetIsolationLevel(int isoLevel)
        {
            if (next != null) { next.SetIsolationLevel(isoLevel); }
        }

        /// <summary>
        /// Resets the current IDataAccess instance.
        /// </summary>
        public void Reset()
        {
            // nothing to do.
        }
        
        // IDataSource interfaces.
        /// <summary>
        /// Returns a list of catalogs.
        /// </summary>
        /// <returns>An array of catalog-name Strings.</returns>
        public string[] GetCatalogs()
        {
            return (next != null) ? next.GetCatalogs() : new string[0];
        }
        
        /// <summary>
        /// Returns a list of schemas.
        /// </summary>
        /// <param name="catalog">A catalog name. Returns all schemas if null.</param>
        /// <returns>An array of SchemaInfos which represents schema information.</returns>
        public SchemaInfo[] GetSchemas(string catalog)
        {
            return (next != null) ? next.GetSchemas(catalog) : new SchemaInfo[0];
        }
        
        /// <summary>
        /// Returns a list of tables.
        /// </summary>
        /// <param name="catalog">A catalog name to request. Does not use catalog if null.</param>
        /// <param name="schema">A schema name to request. Does not use schema if null.</param>
        /// <param name="tableNamePattern">A table name. Returns all tables if null.</param>
        /// <returns>An array of TableInfos which represents table information.</returns>
        public TableInfo[] GetTables(string catalog, string schema, string tableNamePattern)
        {
            // A lookup of every table goes to the source: the cache may hold only tables asked for one by one.
            if (tableNamePattern == null)
            {
                return next.GetTables(catalog, schema, tableNamePattern);
            }
            // Each lookup opens its own cache access; the cached row set is tried first and the
            // live source is only asked when nothing usable came back.
            IDataAccess ds = connection.CreateCacheAccess(false);
            
            TableInfo[] tables = null;
            TableInfoMapper fields = new TableInfoMapper();
            QueryParameterCollection parameters = new QueryParameterCollection();
            TextBuilder sbSQL = new TextBuilder();
            
            // Catalog, schema and table name filter the cache, so a cache hit returns only the
            // requested table when one is given.
            AppendCondition(sbSQL, parameters, "catalogname", catalog);
            AppendCondition(sbSQL, parameters, "schemaname", schema);
            AppendCondition(sbSQL, parameters, "tablename", tableNamePattern);
            
            // A null result means the cache table is missing or could not be queried, which falls
            // through to the live source below.
            IResultSet rs = SelectCachedTable(ds, "sys_tables", sbSQL.ToString(), parameters);
            if (rs != null)
            {
                try
                {
                    tables = ReadTables(rs, fields);
                }
                finally
                {
                    rs.Close();
                }
            }
            
            // An empty cache result also comes back as null from ReadTables, so a cached table
            // with no matching rows is treated as a miss and refetched each time.
            if (tables == null)
            {
                // The live source is reached through next with no null check, unlike the
                // transaction members, so a missing next throws here on a cache miss.
                tables = next.GetTables(catalog, schema, tableNamePattern);
                // Whatever the live source returned is appended to the cache table; rows already
                // present are not removed first.
                CacheRecords(ds, "sys_tables", fields, tables);
            }
            
            return tables;
        }
        
        /// <summary>
        /// Returns a list of views.
        /// </summary>
        /// <param name="catalog">A catalog name to request. Does not use catalog if null.</param>
        /// <param name="schema">A schema name to request. Does not use schema if null.</param>
        /// <param name="viewNamePattern">A view name. Returns all views if null.</param>
        /// <returns>An array of TableInfos which represents view information.</returns>
        public TableInfo[] GetViews(string catalog, string schema, string viewNamePattern)
        {
            // A lookup of every view goes to the source: the cache may hold only views asked for one by one.
            if (viewNamePattern == null)
            {
                return next.GetViews(catalog, schema, viewNamePattern);
            }
            IDataAccess ds = connection.CreateCacheAccess(false);
            
            TableInfo[] views = null;
            TableInfoMapper fields = new TableInfoMapper();
            QueryParameterCollection parameters = new QueryParameterCollection();
            TextBuilder sbSQL = new TextBuilder();
            
            // As with tables, catalog, schema and view name filter the cache.
            AppendCondition(sbSQL, parameters, "catalogname", catalog);
            AppendCondition(sbSQL, parameters, "schemaname", schema);
            AppendCondition(sbSQL, parameters, "tablename", viewNamePattern);
            
            IResultSet rs = SelectCachedTable(ds, "sys_views", sbSQL.ToString(), parameters);
            if (rs != null)
            {
                try
                {
                    views = ReadTables(rs, fields);
                }
                finally
                {
                    rs.Close();
                }
            }
            
            if (views == null)
            {
                views = next.GetViews(catalog, schema, viewNamePattern);
                CacheRecords(ds, "sys_views", fields, views);
            }

            return views;
        }

        /// <summary>
        /// Returns a list of columns.
        /// </summary>
        /// <param name="catalog">A catalog name to request. Does not use catalog if null.</param>
        /// <param name="schema">A schema name to request. Does not use schema if null.</param>
        /// <param name="tableName">A table name to request. Requests all tables if null.</param>
        /// <returns>An array of ColumnInfos which represents column information.</returns>
        public ColumnInfo[] GetColumns(string catalog, string schema, string tableName)
        {
            IDataAccess ds = connection.CreateCacheAccess(false);
            
            ColumnInfo[] columns = null;
            ColumnInfoMapper fields = new ColumnInfoMapper();
            QueryParameterCollection parameters = new QueryParameterCollection();
            TextBuilder sbSQL = new TextBuilder();
            
            AppendCondition(sbSQL, parameters, "catalogname", catalog);
            AppendCondition(sbSQL, parameters, "schemaname", schema);
            // The table name also filters the cache, so per-table column lists can be cached and
            // found separately.
            AppendCondition(sbSQL, parameters, "tablename", tableName);
            
            IResultSet rs = SelectCachedTable(ds, "sys_tablecolumns", sbSQL.ToString(), parameters);
            if (rs != null)
            {
                try
                {
                    columns = ReadColumns(rs, fields);
                }
                finally
                {
                    rs.Close();
                }
            }
            
            if (columns == null)
            {
                columns = next.GetColumns(catalog, schema, tableName);
                CacheRecords(ds, "sys_tablecolumns", fields, columns);
            }

            return columns;
        }

        /// <summary>
        /// Gets the list of indexes.
        /// </summary>
        /// <param name="catalog">A catalog name to request. Does not use catalog if null.</param>
        /// <param name="schema">A schema name to request. Does not use schema if null.</param>
        /// <param name="tableName">A table name to request.</param>
        /// <returns>An array of IndexInfos which represents index information.</returns>
        public IndexInfo[] GetIndexes(string catalog, string schema, string tableName)
        {
            // N/A.
            IndexInfo[] indexes = new IndexInfo[0];
            return indexes;
        }
        
         /// <summary>
        /// Gets the list of procedures.
        /// </summary>
        /// <param name="catalog">A catalog name to request. Does not use catalog if null.</param>
        /// <param name="schema">A schema name to request. Does not use schema if null.</param>
        /// <param name="ProcSchemaPattern">A procedure name to request. Returns all procedures if null.</param>
        /// <returns>An array of SpInfos which represents procedure information.</returns>
        public SpInfo[] GetProcedures(string catalog, string schema, string ProcSchemaPattern)
        {
            // A lookup of every procedure goes to the source: the cache may hold only procedures asked for one by one.
            if (ProcSchemaPattern == null)
            {
                return next.GetProcedures(catalog, schema, ProcSchemaPattern);
            }
            IDataAccess ds = connection.CreateCacheAccess(false);
            
            SpInfo[] procedures = null;
            ProcedureInfoMapper fields = new ProcedureInfoMapper();
            QueryParameterCollection parameters = new QueryParameterCollection();
            TextBuilder sbSQL = new TextBuilder();
            
            AppendCondition(sbSQL, parameters, "catalogname", catalog);
            AppendCondition(sbSQL, parameters, "schemaname", schema);
            AppendCondition(sbSQL, parameters, "procedurename", ProcSchemaPattern);
            
            IResultSet rs = SelectCachedTable(ds, "sys_sps", sbSQL.ToString(), parameters);
            if (rs != null)
            {
                try
                {
                    procedures = ReadProcedures(rs, fields);
                }
                finally
                {
                    rs.Close();
                }
            }
            
            if (procedures == null)
            {
                procedures = next.GetProcedures(catalog, schema, ProcSchemaPattern);
                CacheRecords(ds, "sys_sps", fields, procedures);
            }
            return procedures;
        }

        /// <summary>
        /// Gets the list of procedure parameters.
        /// </summary>
        /// <param name="catalog">A catalog name to request. Does not use catalog if null.</param>
        /// <param name="schema">A schema name to request. Does not use schema if null.</param>
        /// <param name="procedure">A procedure name to request. Returns all procedures if null.</param>
        /// <returns>An array of SpParameterInfos which represents procedure parameter information.</returns>
        public SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure)
        {
            IDataAccess ds = connection.CreateCacheAccess(false);
            
            SpParameterInfo[] params_ = null;
            ProcedureParameterMapper fields = new ProcedureParameterMapper();
            QueryParameterCollection parameters = new QueryParameterCollection();
            TextBuilder sbSQL = new TextBuilder();
            
            // Catalog, schema and procedure name filter the cached parameters.
            AppendCondition(sbSQL, parameters, "catalogname", catalog);
            AppendCondition(sbSQL, parameters, "schemaname", schema);
            AppendCondition(sbSQL, parameters, "procedurename", procedure);
            
            IResultSet rs = SelectCachedTable(ds, "sys_spparams", sbSQL.ToString(), parameters);
            if (rs != null)
            {
                try
                {
                    params_ = ReadProcedureParameters(rs, fields);
                }
                finally
                {
                    rs.Close();
                }
            }
            
            if (params_ == null)
            {
                params_ = next.GetProcedureParameters(catalog, schema, procedure);
                CacheRecords(ds, "sys_spparams", fields, params_);
            }
            return params_;
        }
        
        // IDataAccess interfaces.
        /// <summary>
        /// Prepares a query.
        /// </summary>
        /// <param name="query">The SQLQuery object to execute.</param>
        /// <returns>The ResultSet caused by the query.</returns>
        public IResultSet PrepareQuery(SQLQuery query)
        {
            return (next != null) ? next.PrepareQuery(query) : null;
        }

        /// <summary>
        /// Executes a query.
        /// </summary>
        /// <param name="query">The SQLQuery object to execute.</param>
        /// <param name="parameters">The QueryParameterCollection object to set into SQLQuery.</param>
        /// <param name="limit">The max number of fetched rows. It must be zero (no limtied) or positive number.</param>
        /// <returns>The ResultSet caused by the query.</returns>
        public IResultSet ExecuteQuery(SQLQuery query, QueryParameterCollection parameters, int limit)
        {
            return (next != null) ? next.ExecuteQuery(query, parameters, limit) : null;
        }

        /// <summary>
        /// Tests the connection.
        /// </summary>
        public void TestConnection()
        {
            if (next != null) { next.TestConnection(); }
        }
        
        /// <summary>
        /// Connects to a data store.
        /// </summary>
        public void Connect()
        {
            if (next != null) { next.Connect(); }
        }

        /// <summary>
        /// Disconnects from a data store.
        /// </summary>
        public void Disconnect()
        {
            if (next != null) { next.Disconnect(); }
        }
        
        /// <summary>
        /// Returns next data acceess to communicate with API.
        /// </summary>
        /// <returns>The next data access.</returns>
        public IDataAccess GetNext()
        {
            return next;
        }

        /// <summary>
        /// Drops cached tables.
        /// </summary>
        public void DropSystemTables()
        {
            IDataAccess ds = connection.CreateCacheAccess(false);

            // These names must match the table names used by the lookup methods, or the matching
            // cache tables survive this call.
            String[] tableNames = { "sys_tables", "sys_views", "sys_tablecolumns", "sys_sps", "sys_spparams" };
            foreach (String tableName in tableNames)
            {
                TableHelper.DropTableIfExists(ds, new SqlTable(tableName));
            }
        }

        private IResultSet SelectCachedTable(IDataAccess ds, string tableName, string where, QueryParameterCollection parameters)
        {
            // Null is the signal for a cache miss, so callers refetch from the live source.
            if (tableName == null || tableName.Length <= 0 || ds == null) { return null; }
            if (where == null) { where = ""; }
            // The cache store may fold identifiers to one case; the table name and the whole WHERE
            // text are folded the same way so they match what CacheRecords created. Parameter
            // values are not folded here; AppendCondition already lowercases them.
            if (connection.GetFlag("storesuppercaseidentifiers", false))
            {
                tableName = tableName.ToUpper();
                where = where.ToUpper();
            }
            else if (connection.GetFlag("storeslowercaseidentifiers", false))
            {
                tableName = tableName.ToLower();
                where = where.ToLower();
            }
            SqlTable table = new SqlTable(tableName);
            try
            {
                if (TableHelper.TableExists(ds, table))
                {
                    return TableHelper.SelectTable(ds, table, where, parameters);
                }
            }
            catch (Exception) // table does not exist.
            {
                try 
                {
                    // Only tables whose name does not start with sys_ are dropped here, so the
                    // cache tables named in this class are kept after a failed read.
                    if (!tableName.ToLower().StartsWith("sys_")) { TableHelper.DropTableIfExists(ds, table); }
                }
                catch (Exception) { }
            }
            return null;
        }
        
        /// <summary>
        /// Any exception while reading, including a bad record, discards the whole read and returns
        /// null, so the caller refetches instead of returning a partial list.
        /// </summary>
        private EvdeFen.Sql.TableInfo[] ReadTables(EvdeFen.Sql.IResultSet rs, MetadataMapper<TableInfo> fields)
        {
            try
            {
                ItemList<TableInfo> list = new ItemList<TableInfo>();
                while (rs.Next())
                {
                    TableInfo tableInfo = fields.ReadRecord(rs);
                    list.Add(tableInfo);
                }
                // Zero rows gives null rather than an empty array, which callers read as a miss.
                if (list.CountItems() > 0)
                {
                    return list.ToArrayOf(typeof(TableInfo)) as TableInfo[];
                }
            }
            catch (Exception) { }

            return null;
        }

        private EvdeFen.Sql.ColumnInfo[] ReadColumns(EvdeFen.Sql.IResultSet rs, MetadataMapper<ColumnInfo> fields)
        {
            try
            {
                ItemList<ColumnInfo> list = new ItemList<ColumnInfo>();
                while (rs.Next())
                {
                    ColumnInfo columnInfo = fields.ReadRecord(rs);
                    list.Add(columnInfo);
                }
                if (list.CountItems() > 0)
                {
                    return list.ToArrayOf(typeof(ColumnInfo)) as ColumnInfo[];
                }
            }
            catch (Exception) { }

            return null;
        }

        private EvdeFen.Sql.SpInfo[] ReadProcedures(EvdeFen.Sql.IResultSet rs, MetadataMapper<SpInfo> fields)
        {
            try
            {
                ItemList<SpInfo> list = new ItemList<SpInfo>();
                while (rs.Next())
                {
                    SpInfo spInfo = fields.ReadRecord(rs);
                    list.Add(spInfo);
                }
                if (list.CountItems() > 0)
                {
                    return list.ToArrayOf(typeof(SpInfo)) as SpInfo[];
                }
            }
            catch (Exception) { }

            return null;
        }

        private EvdeFen.Sql.SpParameterInfo[] ReadProcedureParameters(EvdeFen.Sql.IResultSet rs, MetadataMapper<SpParameterInfo> fields) 
        {
            try
            {
                ItemList<SpParameterInfo> list = new ItemList<SpParameterInfo>();
                while (rs.Next())
                {
                    SpParameterInfo spParameterInfo = fields.ReadRecord(rs);
                    list.Add(spParameterInfo);
                }
                if (list.CountItems() > 0)
                {
                    return list.ToArrayOf(typeof(SpParameterInfo)) as SpParameterInfo[];
                }
            }
            catch (Exception) { }

            return null;
        }

        /// <summary>
        /// Adds one case-insensitive equality test; a null value adds nothing, so a null argument
        /// means no filter on that column.
        /// </summary>
        private void AppendCondition(TextBuilder sb, QueryParameterCollection parameters, string key, string value)
        {
            if (value != null)
            {
                if (sb.B() > 0) { sb.uS(" AND "); }
                // Parameters are numbered from 1 in order of addition; with catalog and schema
                // both set, the text is "LOWER(catalogname) = @p1 AND LOWER(schemaname) = @p2".
                int paramIndex = parameters.Size() + 1;
                sb.uS("LOWER(").uS(key).uS(") = ").uS("@p" + paramIndex);
                // The value is lowercased to match the LOWER() applied to the column, giving a
                // case-insensitive comparison.
                parameters.Add(new QueryParameter("p" + paramIndex, 16, value.ToLower()));
            }
        }

        /// <summary>
        /// Writes live results into the cache table, creating the table first if needed. Any
        /// failure drops the whole table so a half-filled cache is never read back as complete;
        /// errors are not passed to the caller.
        /// </summary>
        private void CacheRecords<B>(IDataAccess ds, string tableName, MetadataMapper<B> fields, object[] objs)
        {
            // Uses the same case folding as SelectCachedTable so the table is created under the
            // name later selected.
            if (connection.GetFlag("storesuppercaseidentifiers", false))
            {
                tableName = tableName.ToUpper();
            }
            else if (connection.GetFlag("storeslowercaseidentifiers", false))
            {
                tableName = tableName.ToLower();
            }

            // Nothing is cached for a null or empty result, so an empty lookup hits the live
            // source every time.
            if (objs == null || objs.Length <= 0 || tableName == null || tableName.Equals(""))
            {
                return;
            }

            SqlTable table = new SqlTable(tableName);

            try
            {
                SqlBuilder builder = SqlBuilder.CreateBuilder("Sqlite");
                
                // create a table for caching.
                if (!TableHelper.TableExists(ds, table))
                {
                    SqlCollection<SqlColumnDefinition> columns = new SqlCollection<SqlColumnDefinition>();
                    foreach (ColumnSpec field in fields.GetColumnDescriptors())
                    {
                        SqlColumnDefinition column = new SqlColumnDefinition();
                        column.ColumnName = field.Name;
                        // Column type and size come from the mapper's column specs, so the table
                        // layout follows the order of GetColumnDescriptors.
                        column.DataType = SqlUtilities.GetSqlType(field.Precision);
                        column.ColumnSize = "" + field.Capacity;
                        columns.Add(column);
                    }

                    SqlCreateTableStatement stmt = new SqlCreateTableStatement(null);
                    stmt.SetTable(table);
                    stmt.SetColumnDefinition(columns);
                    builder.SetStatement(stmt);

                    IResultSet resultSet = null;
                    try
                    {
                        resultSet = ds.ExecuteQuery(new SQLQuery(SqlParser.Parse(builder.Build()), 1), null, 0);
                    }
                    finally
                    {
                        if (resultSet != null) { resultSet.Close(); }
                    }
                }

                // insert cache data.
                SqlCollection<SqlColumn> values = new SqlCollection<SqlColumn>();
                QueryParameterCollection parameters = new QueryParameterCollection();

                // Insert parameters are numbered from 0, unlike AppendCondition which starts at 1;
                // each one pairs with the column at the same position.
                int index = 0;
                foreach (ColumnSpec field in fields.GetColumnDescriptors())
                {
                    values.Add(new SqlGeneralColumn(field.Name,
                        new SqlValueExpression("@p" + index)));
                    parameters.Add(new QueryParameter("p" + index, null));
                    index++;
                }

                SqlInsertStatement iStmt = new SqlInsertStatement(null);
                iStmt.SetTable(table);
                iStmt.SetColumns(values);
                builder.SetStatement(iStmt);
                // The insert text is built once and reused for every row; only parameter values
                // change per row.
                String sql = builder.Build();

                foreach (object obj in objs)
                {
                    ObjectList fieldsMap = fields.BuildValues(obj);
                    // Each mapper's BuildValues must produce exactly one value per column spec, in
                    // the same order; a mismatch aborts the whole caching pass.
                    if (fieldsMap.GetCount() != parameters.Size())
                    {
                        string errMsg = "";
                        throw new DetailedException(errMsg, Utilities.FormatWithArgs(
                            "Caching metadata failed. The values number [{0}] is different with parameter number [{1}].",
                            new string[] { "" + fieldsMap.GetCount(), "" + parameters.Size() }));
                    }

                    for (int i = 0; i < fieldsMap.GetCount(); i++)
                    {
                        parameters.Get(i).SetValue(fieldsMap.GetItem(i));
                    }
                    IResultSet resultSet = null;
                    try
                    {
                        resultSet = ds.ExecuteQuery(new SQLQuery(SqlParser.Parse(sql), 1), parameters, 0);
                    }
                    finally
                    {
                        if (resultSet != null) { resultSet.Close(); }
                    }
                }
            }
            catch (Exception)
            {
                // Dropping the table after a failure makes the next lookup a clean miss rather
                // than reading incomplete rows.
                if (ds != null) // drop the table if failed.
                {
                    try
                    {
                        TableHelper.DropTableIfExists(ds, table);
                    }
                    catch (Exception innerEx)
                    {
                        if (logger != null)
                        {
                            logger.Log(5, "",
                                "Dropping {0} table is failed: Error:{1}.",
                                new string[] { table.GetFullName(), Utilities.GetExceptionMessage(innerEx) });
                        }
                    }
                }
            }
        }
    }
}
