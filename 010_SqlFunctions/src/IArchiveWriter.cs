/*
 * Callback contract for batches, tables, rows, columns, transfer progress and raw bytes, with
 * separate error, warning and info logging members.
 */
namespace SqlFunctions
{
    internal interface IArchiveWriter
    {
        void OnBatchStart(string name, string type, string source, string target);

        /// <summary>
        /// OnBatchEnd carries only a count and none of the four strings passed to OnBatchStart.
        /// </summary>
        void OnBatchEnd(int count);

        void LogError(int code, string message);

        void OnResult(int code, int count, bool[] flags);

        void OnColumn(string name, string value);

        void LogWarning(int code, string message,
            string detail);

        void OnTable(string name, string value);

        /// <summary>
        /// This overload carries eleven values, from name through permissions and modification time
        /// to the directory and link flags. The overload below takes an int index instead of a name
        /// and stops after group, at seven values.
        /// </summary>
        void RecordEvent(string name, string source, string target, long size, string type,
            string owner,
            string group, string permissions, string modified, bool isDirectory,
            bool isLink);

        void RecordEvent(int index, string source, string target, long size, string type, string owner,
            string group);

        void OnRow(string name, string value);

        /// <summary>
        /// The percent arrives as its own argument next to bytesTransferred and totalBytes, so
        /// handlers need not divide the two longs.
        /// </summary>
        void OnProgress(int direction, long bytesTransferred, long totalBytes, int percent);

        void WriteBytes(byte[] data, string name, string type, string encoding, bool[] flags);

        void LogInfo(string message);

        void OnStatus(int status);

        void OnData(int direction, long offset, int length, byte[] data);
    }
}
