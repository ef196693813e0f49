/*
 * Adds aliased imports and resolves a TypeTarget by name and int flags.
 */
namespace SqlFunctions
{
    internal interface IValueIndex
    {
        void AddImport(string alias, string name, string location);

        TypeTarget ResolveType(string name, int flags);
    }
}
