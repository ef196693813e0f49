/*
 * Orders ColumnInfo items by ascending ordinal by subtracting the two ordinals; for example,
 * ordinals 3 and 5 give -2.
 */
namespace SqlFunctions{
    internal sealed class ColumnOrdinalComparer : System.Collections.Generic.IComparer<EvdeFen.Sql.ColumnInfo> {
        public int Compare(EvdeFen.Sql.ColumnInfo x, EvdeFen.Sql.ColumnInfo y) {
            int difference = x.GetOrdinal() - y.GetOrdinal();
            return difference;
        }
    }
}
