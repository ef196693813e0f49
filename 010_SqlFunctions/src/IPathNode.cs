/*
 * Loads a node by assembly name and finds a TypeTarget by name and int flags.
 */
namespace SqlFunctions
{
    internal interface IPathNode
    {
        IPathNode LoadAssembly(string name);
        TypeTarget FindType(string name, int flags);
    }
}
