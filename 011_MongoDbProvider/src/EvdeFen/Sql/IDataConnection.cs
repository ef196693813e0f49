/*
 * Exposes an open connection's current catalog and schema and its named string properties. It also
 * offers metadata lookups for tables, views, columns and procedures, and gives access to the
 * function registry, function resolver and logger.
 */
namespace EvdeFen.Sql
{
    public interface IDataConnection
    {
        string GetCatalogName();

        string GetSchemaName();

        global::MongoDbProvider.ItemList<string> ListConnectionPropertyNames();

        string GetConnectionProperty(string name);
        void SetConnectionProperty(string name, string value);

        TableInfo[] GetTables(string catalog, string schema, string table);

        TableInfo[] GetViews(string catalog, string schema, string view);

        ColumnInfo[] GetColumns(string catalog, string schema, string table);

        SpInfo[] GetProcedures(string catalog, string schema, string procedure);

        SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure);
        /// <summary>
        /// Options are picked by a DbOptions value and come back as object, so callers must cast
        /// each one to the type it holds.
        /// </summary>
        object GetDbOption(DbOptions option);
        void RegisterFunction(IFunction function);
        IFunctionResolver GetFunctionResolver(SqlStatement statement);
        ILogger GetLogger();
    }
}
