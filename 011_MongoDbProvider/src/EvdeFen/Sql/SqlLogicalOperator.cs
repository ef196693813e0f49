/*
 * Connectives that join conditions; Unknown is zero, so an unset value reads Unknown.
 */
namespace EvdeFen.Sql
{
    public enum SqlLogicalOperator
    {
        Unknown,
        And,
        Or
    }
}
