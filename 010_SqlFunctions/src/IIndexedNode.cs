/*
 * Joins IPrivateKey, IKeyedNode and INamedNode and adds a BigNumber index getter.
 */
using SqlFunctions;

namespace SqlFunctions
{
    internal interface IIndexedNode : IPrivateKey, IKeyedNode, INamedNode
    {
        BigNumber GetIndex();
    }
}
