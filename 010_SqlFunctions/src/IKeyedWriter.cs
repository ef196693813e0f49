/*
 * Writes string values and ends entries, both keyed by an int.
 */
namespace SqlFunctions
{
    internal interface IKeyedWriter
    {
        void WriteEntry(int key, string value);

        void EndEntry(int key);
    }
}
