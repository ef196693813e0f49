/*
 * Combines AsymmetricKey, IKeyedNode and IPathNodeFactory, and exposes an EcPoint.
 */
namespace SqlFunctions
{
    internal interface IPathNodeCollection : AsymmetricKey, IKeyedNode, IPathNodeFactory
    {
        EcPoint GetPoint();
    }
}
