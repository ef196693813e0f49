/*
 * IPrivateKey with curve access through IPathNodeFactory, exposing a BigNumber private scalar.
 */
namespace SqlFunctions
{
    internal interface IPathNodeStore : IPrivateKey, IKeyedNode, IPathNodeFactory
    {
        BigNumber GetPrivateScalar();
    }
}
