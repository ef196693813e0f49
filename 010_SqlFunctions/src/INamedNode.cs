/*
 * Exposes a node's name as a BigNumber rather than a string.
 */
using SqlFunctions;

namespace SqlFunctions
{
    internal interface INamedNode
    {
        BigNumber GetName();
    }
}
