/*
 * Single ReturnToPool method, the same member name that IRowSet declares.
 */
namespace SqlFunctions
{
    internal interface IFlushable
    {
        void ReturnToPool();
    }
}
