/*
 * Receives a slice of a char array given by offset and count.
 */
namespace SqlFunctions
{
    internal interface ICharSink
    {
        void OnCharacters(char[] buffer, int offset, int count);
    }
}
