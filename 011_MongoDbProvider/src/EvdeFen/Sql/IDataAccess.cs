namespace EvdeFen.Sql
{
    /// <summary>
    /// Data-source contract for the query engine: metadata, statements, execution and transactions.
    /// GetNext returns another IDataAccess, so implementations can be chained.
    /// </summary>
    public interface IDataAccess
    {
        IDataAccess GetNext();

        /// <summary>
        /// Returns the isolation level for the current transaction
        /// </summary>
        int GetIsolationLevel();

        /// <summary>
        /// Returns if the connection is in auto-commit mode
        /// </summary>
        bool GetAutoCommit();

        /// <summary>
        /// Returns a list of catalogs imported by this data source
        /// </summary>
        CatalogInfo[] GetCatalogs();

        /// <summary>
        /// Returns a list of schemas imported by this data source
        /// </summary>
        /// <param name="catalog">The catalog to get schemas from, can be null</param>
        SchemaInfo[] GetSchemas(string catalog);

        /// <summary>
        /// Returns a list of tables imported by this data source
        /// </summary>
        /// <param name="catalog">The catalog to get tables from, can be null</param>
        /// <param name="schema">The schema to get tables from, can be null</param>
        /// <param name="table">The table to get, can be null</param>
        /// <param name="types">The types of table to get, can be null</param>
        TableInfo[] GetTables(string catalog, string schema, string table, string[] types);

        /// <summary>
        /// Returns a list of columns in a specified table
        /// </summary>
        /// <param name="catalog">Catalog from which the table was imported</param>
        /// <param name="schema">Schema from which the table was imported</param>
        /// <param name="table">The name of the table</param>
        ColumnInfo[] GetColumns(string catalog, string schema, string table);

        /// <summary>
        /// Returns a list of foreign keys in the specified table
        /// </summary>
        /// <param name="catalog">Catalog from which the table was imported</param>
        /// <param name="schema">Schema from which the table was imported</param>
        /// <param name="table">Table from which to get the foreign keys</param>
        /// <param name="keyType">Primary or foreign keys</param>
        ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int keyType);

        /// <summary>
        /// Takes catalog, schema and name in the same order as the other metadata lookups.
        /// </summary>
        IndexInfo[] GetIndexes(string catalog, string schema, string table);

        SpInfo[] GetProcedures(string catalog, string schema, string procedure);

        SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure);

        /// <summary>
        /// A statement is created from a query. The same IDataStatement instance is then passed to
        /// PrepareQuery, ExecuteQuery and CancelQuery.
        /// </summary>
        IDataStatement CreateStatement(SQLQuery query);

        PreparedResult PrepareQuery(IDataStatement statement);

        /// <summary>
        /// behavior is a plain int flag value, not an enum. commandParameters carries the values
        /// for the query's parameters.
        /// </summary>
        IResultSet ExecuteQuery(IDataStatement statement, QueryParameterCollection commandParameters, int behavior);
        
        void TestConnection();

        void Connect();

        void Disconnect();

        void Reset();

        /// <summary>
        /// Sets the mode that GetAutoCommit reports.
        /// </summary>
        void SetAutoCommit(bool commitOption);

        void BeginTransaction();

        void CommitTransaction();

        void RollbackTransaction();

        /// <summary>
        /// level is a plain int, the same kind of value that GetIsolationLevel returns.
        /// </summary>
        void SetIsolationLevel(int level);

        /// <summary>
        /// Cancellation is keyed by statement, so the caller must keep the statement it passed to
        /// ExecuteQuery.
        /// </summary>
        void CancelQuery(IDataStatement statement);
    }
}
