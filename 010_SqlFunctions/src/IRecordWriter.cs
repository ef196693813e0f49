/*
 * Same three members as IChunkSink: status, four-string details and named byte data.
 */
namespace SqlFunctions
{
    internal interface IRecordWriter
    {
        void RaiseStatus(int code, string message);
        void RaiseDetails(string name, string type, string source, string target);
        void RaiseData(string name, string type, string source, byte[] data);
    }
}
