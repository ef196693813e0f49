/*
 * Prepares a table statement that never has a nested SELECT. Date formatting and rewrites are
 * skipped entirely when Context.nV() is true.
 */
using EvdeFen.Sql;

namespace MongoDbProvider
{
    internal sealed class TableInitCommand : SqlStatementBase
    {
        protected internal override void InitializeStatement()
        {
            if(!Context.nV())
            {
                base.FormatDates();
                // The table is resolved again only when ApplyRewrites reports a change, so it
                // follows the rewritten statement.
                if (this.ApplyRewrites()) {
                    ResolvedTable = ResolveTable();
                }
            }
        }

        protected internal override bool HasSelect()
        {
            bool result = false;
            return result;
        }
    }
}
