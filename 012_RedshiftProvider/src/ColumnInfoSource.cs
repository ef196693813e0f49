/*
 * Passes a base result set column through. ReadsResultSet is true, so the reader calls ReadValue,
 * which reads at the wrapped column's own ordinal, while GetColumnInfo reports the column at the
 * new ordinal given to the constructor.
 */
using System.Data;

namespace RedshiftProvider
{
    internal sealed class ColumnInfoSource : IResultMapper
    {
        private EvdeFen.Sql.ColumnInfo columnInfo;
        private int ordinal;

        public ColumnInfoSource(EvdeFen.Sql.ColumnInfo b, int c)
        {
            columnInfo = b;
            ordinal = c;
        }

        public bool ReadsResultSet()
        {
            bool b = true;
            return b;
        }

        public object ReadValue(EvdeFen.Sql.IResultSet b, int c)
        {
            object d = b.GetValue(columnInfo.GetOrdinal(), c);
            return d;
        }

        /// <summary>
        /// The reader only calls ReadExpression when ReadsResultSet is false, so this result is not
        /// consulted there.
        /// </summary>
        public string ReadExpression(EvdeFen.Sql.IResultSet b)
        {
            string c = null;
            return c;
        }

        public EvdeFen.Sql.ColumnInfo GetColumnInfo()
        {
            EvdeFen.Sql.ColumnInfo b = new EvdeFen.Sql.ColumnInfo(ordinal, columnInfo);
            return b;
        }
    }
}
