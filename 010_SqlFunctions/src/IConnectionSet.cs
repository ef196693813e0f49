/*
 * Pool of row buffers with two sides. Mutable row sets are taken and then returned or recycled,
 * while WaitForBuffer waits up to an int timeout and yields a read-only IRowSet.
 */
namespace SqlFunctions
{
    internal interface IConnectionSet
    {
        void Configure(int capacity, string[] columns);
        IMutableRowSet TakeBuffer();
        void ReturnBuffer(IMutableRowSet buffer);
        IRowSet WaitForBuffer(int timeout);
        void RecycleBuffer(IMutableRowSet buffer);
        void ClearPools();
    }
}
