/*
 * Writable IRowSet: add rows, set string cells by column, check whether it is full, and reset.
 */
namespace SqlFunctions
{
    internal interface IMutableRowSet : IRowSet
    {
        void AddRow();
        void SetValue(int column, string value);
        bool IsFull();
        void Reset();
    }
}
