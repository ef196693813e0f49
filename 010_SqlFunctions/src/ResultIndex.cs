/*
 * Keeps an int-keyed table of IndexEntry values, created empty by the constructor.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal class ResultIndex
    {
        private TypedHashtable<int, IndexEntry> entries;

        public ResultIndex()
        {
            this.entries = new TypedHashtable<int, IndexEntry>();
        }
    }
}
