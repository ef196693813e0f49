/*
 * Status events and progress given as a long byte count with a percent.
 */
namespace SqlFunctions
{
    internal interface ILongSink
    {
        void RaiseStatus(int code, string message);
        void RaiseProgress(long bytes, int percent);
    }
}
