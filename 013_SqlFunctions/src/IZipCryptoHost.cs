/*
 * Declares a raw write sink that can bind another IRawWriteSink, a list writer built on
 * IPacketWriter, and a sink for extended errors and context settings.
 */
using EvdeFen.Sql;
using nsoftware.Sys.Internal.Public;

namespace SqlFunctions
{
    /// <summary>
    /// IZipCryptoHost is itself an IRawWriteSink, so one host can be passed to another host's
    /// BindWriter.
    /// </summary>
    internal interface IZipCryptoHost : IRawWriteSink
    {
        void BindWriter(IRawWriteSink writer);
    }

    internal interface IListWriter : IPacketWriter
    {
        void WriteList(int index, string[] values);
    }

    internal interface IExtendedSink
    {
        void ReportExtended(ObjectList errors);
      
        void SetContext(ChunkInfo chunk);
      
        void SetFormatter(TransferOptions options);

        void SetProperties(TypedHashtable<string, string> properties);

        void SetCategory(string category);
    }
}
