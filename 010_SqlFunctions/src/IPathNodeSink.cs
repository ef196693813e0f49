/*
 * Combines IPathNodeSource and IPrivateKey, and exposes a BigNumber private value.
 */
namespace SqlFunctions
{
    internal interface IPathNodeSink : IPathNodeSource, IPrivateKey, IKeyedNode
    {
        BigNumber GetPrivateValue();
    }
}
