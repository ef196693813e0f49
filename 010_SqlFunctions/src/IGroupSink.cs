/*
 * Receives one page of value-node rows together with its page number.
 */
namespace SqlFunctions
{
    internal interface IGroupSink
    {
        void DownloadPage(int page, RecordList<IValueNode> rows);
    }
}
