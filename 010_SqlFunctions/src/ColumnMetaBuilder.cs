/*
 * Acts as an IColumnBinder that accumulates result-column metadata. Each AddColumn call chooses
 * the visible table and column names and appends a MetaInfo whose ordinal is the collection's
 * count before the add. Ordinals therefore follow call order, starting at 0. The fullMetadata
 * switch changes how the nullable, key and auto-increment flags are filled.
 */
namespace SqlFunctions
{
    internal sealed class ColumnMetaBuilder : IColumnBinder
    {
        private ColumnInfoCollection columns;

        /// <summary>
        /// Read on every AddColumn, so changing it midway affects only columns added afterwards.
        /// </summary>
        private bool fullMetadata = false;

        public ColumnMetaBuilder()
        {
            columns = new ColumnInfoCollection();
        }

        public void SetFullMetadata(bool value)
        {
            this.fullMetadata = value;
        }

        public void AddColumn(ColumnMetaReader reader, EvdeFen.Sql.SqlTable table, EvdeFen.Sql.SqlColumn column, EvdeFen.Sql.ColumnInfo info)
        {
            // Source names are the fallback; a table alias replaces the table name whenever a
            // table with an alias is given, and a column alias replaces the column name except for wildcard
            // columns, which keep the expanded source name.
            string tableName = info.GetTableName();
            string columnName = info.GetColumnName();
            if (table != null && table.GetAlias() != null)
            {
                tableName = table.GetAlias();
            }
            if (!(column is EvdeFen.Sql.SqlWildcardColumn) && column.GetAlias() != null)
            {
                columnName = column.GetAlias();
            }
            // For example, with two columns already collected, the third one gets ordinal 2.
            columns.AddItem(BuildMetaInfo(columns.Count(), info, tableName, columnName));
        }

        public ColumnInfoCollection GetColumns()
        {
            return columns;
        }

        /// <summary>
        /// Both branches pass the source table name as well as the resolved table name, and pass
        /// the column name twice. In full mode, nullable is forced to true and key and
        /// auto-increment to false. Otherwise all three are copied from the source info.
        /// </summary>
        private EvdeFen.Sql.MetaInfo BuildMetaInfo(int ordinal, EvdeFen.Sql.ColumnInfo info, string tableName, string columnName)
        {
            EvdeFen.Sql.MetaInfo meta;
            if (this.fullMetadata)
            {
                meta = new EvdeFen.Sql.MetaInfo(ordinal, info.GetCatalogName(), info.GetSchemaName(), info.GetTableName(), tableName, columnName, columnName, info.GetDataType(), info.GetBinaryDataType(), info.GetColumnSize(), info.GetPrecision(), info.GetScale(), info.GetIsDbGenerated(), info.GetIsOwnedByDB(), info.GetIsHidden(), true, info.GetIsReadonly(), false, false, info.GetDescription(), info.GetReference(), EvdeFen.Sql.InfoUtilities.CloneExtraInfo(info));
            }
            else
            {
                meta = new EvdeFen.Sql.MetaInfo(ordinal, info.GetCatalogName(), info.GetSchemaName(), info.GetTableName(), tableName, columnName, columnName, info.GetDataType(), info.GetBinaryDataType(), info.GetColumnSize(), info.GetPrecision(), info.GetScale(), info.GetIsDbGenerated(), info.GetIsOwnedByDB(), info.GetIsHidden(), info.GetIsNullable(), info.GetIsReadonly(), info.GetIsKey(), info.GetIsAutoIncrement(), info.GetDescription(), info.GetReference(), EvdeFen.Sql.InfoUtilities.CloneExtraInfo(info));
            }
            return meta;
        }
    }
}
