/*
 * Receives a batch of value nodes as one array per call.
 */
using SqlFunctions;

namespace SqlFunctions
{
    internal interface IBatchHandler
    {
        void HandleBatch(IValueNode[] items);
    }
}
