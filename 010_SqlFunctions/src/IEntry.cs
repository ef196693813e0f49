/*
 * Named entry that runs against an IHolder, which carries an object result.
 */
namespace SqlFunctions
{
    internal interface IEntry
    {
        string GetName();
        void Execute(IHolder holder);
    }
}
