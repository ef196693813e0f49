/*
 * A cursor that moves forward, backward or to an absolute row and reads values by column index,
 * optionally converted to a data type code. It also reports metadata and affected rows and accepts
 * page watchers.
 */
namespace EvdeFen.Sql
{
    public interface IResultSet
    {
        bool Previous();
        bool Next();
        bool Absolute(int row);
        void Close();
        ColumnInfo[] GetMetadata();
        object GetValue(int colIndex);
        object GetValue(int colIndex, int dataType);
        int GetColumnCount();
        int GetRowsAffected();
        void AddNextPageWatcher(INextPageWatcher watcher);
    }
}
