/*
 * Exposes a node's key as a byte array.
 */
namespace SqlFunctions
{
    internal interface IKeyedNode
    {
        byte[] GetKey();
    }
}
