/*
 * Extends IFileSink with indexed entry, item and message writes, named record writes, byte chunk
 * writes and Flush, so implementers must also provide IFileSink's two methods.
 */
#pragma warning disable 1418

using EvdeFen.Sql;
using RedshiftProvider;

using System.Data.CData.Redshift;

namespace RedshiftProvider
{
  internal interface IExtendedFileSink : IFileSink
  {
    void WriteEntry(int index, string text);

    void WriteRecord(string name, int index, string value);

    void WriteChunk(byte[] data, bool last);

    void WriteMessage(int index, string name);

    void WriteItem(int index, string text);

    void Flush();
  }
}
