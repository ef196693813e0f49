/*
 * IResultSet2 plus a buffered page returned as an IRowSet.
 */
namespace SqlFunctions
{
    internal interface IExtendedRowSet : IResultSet2
    {
        IRowSet GetBufferedPage();
    }
}
