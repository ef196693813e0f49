/*
 * Holds one private TypedHashtable keyed by int, which the constructor creates empty.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal class ColumnLookup
    {
        private TypedHashtable<int, Vi> columns;

        public ColumnLookup()
        {
            this.columns = new TypedHashtable<int, Vi>();
        }
    }
}
