/*
 * How much of a query is supported; Complete is zero and so is the default.
 */
namespace EvdeFen.Sql
{
    public enum ResultInfo
    {
        Complete,
        None,
        Partial
    }
}
