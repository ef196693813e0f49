/*
 * Combines IPathNodeSource with AsymmetricKey and IKeyedNode, and exposes a BigNumber public
 * value.
 */
namespace SqlFunctions
{
    internal interface IPathNodeReader : IPathNodeSource, AsymmetricKey, IKeyedNode
    {
        BigNumber GetPublicValue();
    }
}
