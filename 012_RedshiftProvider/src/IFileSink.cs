/*
 * Declares a sink that writes file bytes along with a name, path, type and flags, or writes a file
 * by name alone.
 */
#pragma warning disable 1418

using EvdeFen.Sql;
using RedshiftProvider;

using System.Data.CData.Redshift;

namespace RedshiftProvider
{
  internal interface IFileSink
  {
    void WriteFileData(byte[] data, string name, string path, string type, bool[] flags);

    void WriteFile(string name);

    }
}
