/*
 * Declares a contract that accepts a single payload string.
 */
using RedshiftProvider;
using System.Data.CData.Redshift;
using EvdeFen.Sql;
#pragma warning disable 1418

namespace RedshiftProvider
{
  internal interface PageSource
  {
    void SetPayload(string payload);

    }
}
