/*
 * Runs a query with a parameter node, either through a batch handler or returning nodes.
 */
namespace SqlFunctions
{
    internal interface IRecordQuery
    {
        void Execute(string query, IValueNode parameters, IBatchHandler handler);

        IValueNode[] Query(string query, IValueNode parameters);
    }

}
