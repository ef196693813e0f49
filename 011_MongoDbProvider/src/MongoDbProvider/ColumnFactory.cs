/*
 * Builds column descriptors for one table, giving every column the same catalog, schema, type
 * code, length and flags so that only the ordinal and the name vary.
 */
using EvdeFen.Sql;



namespace MongoDbProvider
{
    internal sealed class ColumnFactory
    {
        public readonly string TableName;
        public readonly string DisplayName;
        public ColumnFactory(string tableName, string displayName)
        {
            this.DisplayName = displayName;
            this.TableName = tableName;
        }

        /// <summary>
        /// Each column gets type code 16 and length 255, and is filterable but not orderable, not
        /// nullable and not a key. The caption repeats the column name, and the table caption
        /// repeats TableName.
        /// </summary>
        public ColumnInfo CreateColumnInfo(int ordinal, string columnName)
        {
            ColumnInfo ci = new MetaInfo(
                            ordinal, //ordinal
                            "EvdeFen", //catalogName
                            "MongoDB", //schemaName
                            columnName, //columnName
                            columnName, //caption
                            TableName, //tableName
                            TableName, //tableCaption
                            16, //dataType
                            0, //subType
                            255, //length
                            0, //decimals
                            0, //radix
                            false, //readOnly
                            false, //hidden
                            false, //isKey
                            true, //canFilter
                            false, //canOrderBy
                            false, //canBeNull
                            false, //isAutoIncrement
                            null, //timeZone
                            null, //displayLength
                            null //displayFormat
                        );

            return ci;
        }
    }
}
