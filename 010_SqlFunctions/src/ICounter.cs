/*
 * Exposes the current row index as an int.
 */
namespace SqlFunctions
{
    internal interface ICounter
    {
        int GetRowIndex();
    }
}
