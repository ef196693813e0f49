/*
 * ExecuteWithRetry runs the work; FetchWithRetry returns a list of value-node rows.
 */
namespace SqlFunctions
{
    internal interface IRowProvider
    {
        void ExecuteWithRetry();
        RecordList<IValueNode> FetchWithRetry();
    }
}
