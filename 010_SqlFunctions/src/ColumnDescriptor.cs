/*
 * Node contract extended by IChildNode, INodeBuilder, IRangeNode and others: value access, leaf
 * test, comparison, depth and child count.
 */
namespace SqlFunctions
{
    internal interface ColumnDescriptor
    {
        object GetNodeValue();
        void SetNodeValue(object value);
        void SetNodeData(object data);
        bool IsLeaf();
        int CompareNode(ColumnDescriptor other);
        int GetDepth();
        int GetChildCount();
    }
}
