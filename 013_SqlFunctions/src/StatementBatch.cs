/*
 * Collects visited rows into a list, marking each one writable as it arrives. GetStatements
 * returns the live list. TakeStatements hands over the list and starts a new, empty one, so later
 * visits never change a list that was already taken.
 */
namespace SqlFunctions
{
    internal class StatementBatch : IRowVisitor
    {
        private ItemList<ResultRow> statements = new ItemList<ResultRow>();
        private int count = 0;

        /// <summary>
        /// The cast assumes every visited row is an RssItem.
        /// </summary>
        public void Visit(ResultRow row)
        {
            ((RssItem)row).SetWritable(true);
            statements.Add(row);
            count++;
        }

        internal ItemList<ResultRow> GetStatements()
        {
            ItemList<ResultRow> result = statements;
            return result;
        }

        /// <summary>
        /// The swap leaves the batch empty, so calling TakeStatements twice in a row returns an
        /// empty list the second time.
        /// </summary>
        internal ItemList<ResultRow> TakeStatements()
        {
            ItemList<ResultRow> taken = statements;
            statements = new ItemList<ResultRow>();
            ItemList<ResultRow> result = taken;
            return result;
        }
    }
}
