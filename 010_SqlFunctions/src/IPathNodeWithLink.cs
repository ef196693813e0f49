/*
 * IPathNode that can also find an ExecutionOptions connector.
 */
namespace SqlFunctions
{
    internal interface IPathNodeWithLink : IPathNode
    {
        ExecutionOptions FindConnector();
    }
}
