/*
 * Collects parsed statements into a batch, with or without parameters, runs them together, and
 * reports the affected rows and the error for each entry by index.
 */
namespace EvdeFen.Sql
{
    public interface IBatchOperationMgr
        {
            void AddBatch(SqlParser query);
            void AddBatch(SqlParser query, QueryParameterCollection parameters);
            void ClearBatch();
            int[] ExecuteBatch();
            int GetBatchAffectedRows(int index);
            System.Exception GetBatchError(int index);
            int GetBatchCount();
        }
}
