/*
 * Describes a computed output column. ReadsResultSet is true and ReadValue returns null, so
 * through the reader this column is null on every row.
 */
namespace RedshiftProvider
{
    internal sealed class ComputedColumnSource : IResultMapper
    {
        private EvdeFen.Sql.SqlColumn column;

        public ComputedColumnSource(EvdeFen.Sql.SqlColumn b)
        {
            column = b;
        }

        public bool ReadsResultSet()
        {
            bool b = true;
            return b;
        }

        public object ReadValue(EvdeFen.Sql.IResultSet b, int c)
        {
            object d = null;
            return d;
        }

        public string ReadExpression(EvdeFen.Sql.IResultSet b)
        {
            string c = null;
            return c;
        }

        public EvdeFen.Sql.ColumnInfo GetColumnInfo()
        {
            // Uses ordinal -1 and the fixed values 16 and 2000 in the slots where
            // ColumnDefinitionSource puts its mapped type code and c[0]; the name and alias come
            // from the SqlColumn.
            EvdeFen.Sql.ColumnInfo b = new EvdeFen.Sql.MetaInfo(-1, "", "", "", "", column.GetColumnName(), column.GetAlias(), 16, 0, 2000, 0, 0, false, false, false, true, true, false, false, null, null, null);
            return b;
        }
    }
}
