/*
 * IRemoteSink plus a column-name callback that carries a count and the names.
 */
namespace SqlFunctions
{
    internal interface IRemoteReader : IRemoteSink
    {
        void OnColumnNames(int count, string[] names);
    }
}
