/*
 * Creates a DataQueryBase for a connection from an int mode and text.
 */
namespace SqlFunctions
{
    internal interface IRecordFinder
    {
        DataQueryBase CreateCommand(DataConnection connection, int mode, string text);
    }
}
