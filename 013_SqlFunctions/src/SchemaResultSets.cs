/*
 * Builds an in-memory result set for schema rows from a list of column definitions. SchemaColumns
 * lists ten columns with their type codes. BuildSchemaResultSet turns any list of definitions into
 * metadata and copies each row into an InMemoryResultSet.
 */
using System.Data.Common;
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal class SchemaResultSets
    {
        public static ColumnDefinition[] SchemaColumns = new ColumnDefinition[]
        {
            new ColumnDefinition("TypeName", 255, 16), new ColumnDefinition("ProviderDbType", 255, 11),
            new ColumnDefinition("ColumnSize", 255, 11), new ColumnDefinition("CreateFormat", 255, 16),
            new ColumnDefinition("CreateParameters", 255, 16), new ColumnDefinition("DataType", 255, 16),
            new ColumnDefinition("IsFixedLength", 255, 3), new ColumnDefinition("IsFixedPrecisionScale", 255, 3),
            new ColumnDefinition("MaximumScale", 255, 11), new ColumnDefinition("MinimumScale", 255, 11)
        };

        public static IResultSet BuildSchemaResultSet(ColumnDefinition[] columns, ObjectList rows)
        {
            // Each definition becomes metadata with ordinal -1, empty catalog, schema and table
            // names, size 2000, and a SystemDataType entry holding the SQL type name of its type
            // code.
            MetaInfo[] metaInfos = new MetaInfo[columns.Length];
            for (int i = 0; i < columns.Length; i++)
            {
                ItemList<string> typeInfo = new ItemList<string>();
                typeInfo.Add("SystemDataType");
                typeInfo.Add(DataAccessBase3.GetSqlTypeName(columns[i].DataType));
                metaInfos[i] = new MetaInfo(-1,
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    columns[i].Name,
                    columns[i].Name,
                    columns[i].DataType,
                    0,
                    2000,
                    0,
                    0,
                    false,
                    false,
                    false,
                    true,
                    true,
                    false,
                    false,
                    null,
                    null,
                    typeInfo);
            }

            InMemoryResultSet obj = new InMemoryResultSet(metaInfos);
            // Every item of rows must be an ObjectList, or the cast fails. Its values are copied
            // in order and must line up with columns, because reads index the array by column
            // position.
            foreach (object row in rows)
            {
                obj.AddRow(((ObjectList)row).ToArray());
            }

            return obj;
        }
    }
}
