/*
 * Builds an in-memory result set from column definitions and row values, and defines the column
 * layout of a type-information table.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal class TypeInfoBuilder
    {
        /// <summary>
        /// Each column becomes a MetaInfo that carries its name twice and its type code. Its type
        /// arguments are "SystemDataType" plus the name from DataAccessBase2.GetTypeNameFromCode.
        /// Each row is copied in order through ToArray, so row values must match the columns by
        /// position.
        /// </summary>
        public static IResultSet BuildResultSet(ColumnDefinition3[] columns, ValueList rows)
        {
            MetaInfo[] metadata = new MetaInfo[columns.Length];
            for (int i = 0; i < columns.Length; i++)
            {
                RecordList<string> typeArgs = new RecordList<string>();
                typeArgs.Add("SystemDataType");
                typeArgs.Add(DataAccessBase2.GetTypeNameFromCode(columns[i].DataType));
                metadata[i] = new MetaInfo(-1, "", "", "", "", columns[i].Name, columns[i].Name, columns[i].DataType, 0, 2000, 0, 0, false, false, false, true, true, false, false, null, null, typeArgs);
            }
            InMemoryResultSet result = new InMemoryResultSet(metadata);
            foreach (ValueList row in rows)
            {
                result.AddRow(row.ToArray());
            }
            return result;
        }

        public TypeInfoBuilder()
        {
        }

        /// <summary>
        /// Ten columns in a fixed order. The third value of each is the type code that
        /// BuildResultSet passes to GetTypeNameFromCode.
        /// </summary>
        public static ColumnDefinition3[] TypeInfoColumns = new ColumnDefinition3[]
        {
            new ColumnDefinition3("TypeName", 255, 16),
            new ColumnDefinition3("ProviderDbType", 255, 11),
            new ColumnDefinition3("ColumnSize", 255, 11),
            new ColumnDefinition3("CreateFormat", 255, 16),
            new ColumnDefinition3("CreateParameters", 255, 16),
            new ColumnDefinition3("DataType", 255, 16),
            new ColumnDefinition3("IsFixedLength", 255, 3),
            new ColumnDefinition3("IsFixedPrecisionScale", 255, 3),
            new ColumnDefinition3("MaximumScale", 255, 11),
            new ColumnDefinition3("MinimumScale", 255, 11)
        };
    }
}
