/*
 * A plain holder of public transfer settings with an empty constructor; unset fields keep the C#
 * defaults of null, 0 or false.
 */
namespace SqlFunctions
{
    internal class TransferOptions
    {
        public TransferOptions()
        {
        }

        public string Url;

        public string Query;

        public string Format;

        public string Separator;

        public int RowCount;

        public int ChunkSize;

        public int ChunkIndex;

        public string Path;

        public bool IsCompressed;

        public int Timeout;
    }
}
