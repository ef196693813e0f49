/*
 * The update, insert and delete actions of a MERGE statement.
 */
namespace EvdeFen.Sql
{
    public enum SqlMergeOpType
    {
        MERGE_UPDATE,
        MERGE_INSERT,
        MERGE_DELETE        
    }
}
