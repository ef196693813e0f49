/*
 * Schema metadata catalog with seven getters and seven setters that pair up by kind: catalogs,
 * schemas, tables, procedures, columns, procedure parameters and indexes.
 */
using EvdeFen.Sql;
namespace SqlFunctions
{
    internal interface ISchemaCatalog
    {
        CatalogInfo[] GetCatalogs();

        SchemaInfo[] GetSchemas(string catalog);

        TableInfo[] GetTables(string catalog, string schema, string table, string tableType);

        SpInfo[] GetProcedures(string catalog, string schema, string procedure);

        ColumnInfo[] GetColumns(string catalog, string schema, string table);

        SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure);

        IndexInfo[] GetIndexes(string catalog, string schema, string table);

        /// <summary>
        /// Each setter takes the same key arguments as its getter, followed by the array. GetTables
        /// and SetTables, for example, both key on catalog, schema, table and tableType.
        /// </summary>
        void SetCatalogs(CatalogInfo[] catalogs);

        void SetSchemas(string catalog, SchemaInfo[] schemas);

        void SetTables(string catalog, string schema, string table, string tableType, TableInfo[] tables);

        void SetProcedures(string catalog, string schema, string procedure, SpInfo[] procedures);

        void SetColumns(string catalog, string schema, string table, ColumnInfo[] columns);

        void SetProcedureParameters(string catalog, string schema, string procedure, SpParameterInfo[] parameters);

        void SetIndexes(string catalog, string schema, string table, IndexInfo[] indexes);
    }
}
