/*
 * Declares a sink that writes text at an integer level and can also set a level separately.
 */
#pragma warning disable 1418

using EvdeFen.Sql;
using RedshiftProvider;

using System.Data.CData.Redshift;

namespace RedshiftProvider
{
  internal interface IRecordSink
  {
    void WriteText(int level, string text);

    void SetLevel(int level);
  }
}
