/*
 * Declares a cursor contract that reads and writes byte ranges using the buffer, offset and count
 * convention, with WriteSegment also taking flags. It exposes a value and a state, and has setters
 * for a name, path, key, tag, limit, handler, codec, filter and several flags, plus a Reset that
 * takes no arguments.
 */
#pragma warning disable 1418

using EvdeFen.Sql;
using RedshiftProvider;

using System.Data.CData.Redshift;

namespace RedshiftProvider
{
  internal interface IDataCursor
  {
    bool HasMore();
    int ReadBytes(byte[] buffer, int offset, int count);
    void WriteBytes(byte[] buffer, int offset, int count);
    void WriteSegment(byte[] buffer, int offset, int count, int flags);
    object GetValue();
    object GetState();
    void SetOptions(IStreamCodec codec);

    void SetName(string name);

    void SetPath(string path);

    void SetFlag(bool value);

    void SetKey(nJK key);

    void SetTag(object tag);

    void SetLimit(int limit);

    void SetHandler(nop handler);

    void SetEnabled(bool value);

    void SetVisible(bool value);

    void SetFilter(IFileWriter writer);

    void Reset();

    void SetReadOnly(bool value);
  }
}
