/*
 * Byte sink that can be linked onward to another byte sink.
 */
using SqlFunctions;

namespace SqlFunctions
{
    internal interface IChainedTarget : IByteSink
    {
        void Chain(IByteSink sink);
    }

}
