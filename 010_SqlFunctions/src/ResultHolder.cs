/*
 * Carries the row list that DefaultResultSource.NextRow reads through GetRows.
 */
namespace SqlFunctions
{
    internal sealed class ResultHolder
    {
        private RecordList<ICommandTask> rows;

        public RecordList<ICommandTask> GetRows()
        {
            return rows;
        }
    }
}
