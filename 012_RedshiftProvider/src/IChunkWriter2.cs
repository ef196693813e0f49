/*
 * Declares a writer for byte blocks, headers, named fields, counts and names. WriteHeader takes a
 * boolean last where WriteBlock takes an index and a count.
 */
#pragma warning disable 1418

using EvdeFen.Sql;
using RedshiftProvider;

using System.Data.CData.Redshift;

namespace RedshiftProvider
{
  internal interface IChunkWriter2
  {
    void WriteBlock(byte[] data, string name, string path, string type, int index, int count);

    void WriteHeader(byte[] data, string name, string path, string type, bool last);

    void WriteField(string name, int index, string value, int count);

    void WriteCount(int index, string text);

    void WriteName(string name);
  }
}
