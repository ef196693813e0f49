/*
 * Adds a NextEntry BigNumber getter to AsymmetricKey, IKeyedNode and INamedNode.
 */
using EvdeFen.Sql;
using SqlFunctions;

namespace SqlFunctions
{
    internal interface INodeEntry : AsymmetricKey, IKeyedNode, INamedNode
    {
        BigNumber NextEntry();
    }
}
