/*
 * Extends IIndexedNode with BigNumber getters named First, Last, Previous, Next, Parent and Child.
 */
using SqlFunctions;

namespace SqlFunctions
{
    internal interface INodeCollection : IIndexedNode, IPrivateKey, IKeyedNode, INamedNode
    {
        BigNumber First();
        BigNumber Last();
        BigNumber Previous();
        BigNumber Next();
        BigNumber Parent();
        BigNumber Child();
    }

}
