/*
 * Status plus progress given as a long byte count and a percent; it has the same shape as
 * ILongSink.
 */
namespace SqlFunctions
{
    internal interface ILongIndexSink
    {
        void RaiseStatus(int code, string message);

        void RaiseProgress(long bytes, int percent);
    }
}
