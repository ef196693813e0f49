/*
 * Declares a contract that tests an IDataConnection and returns two IKeyProvider instances, one
 * for schema and one for metadata.
 */
using RedshiftProvider;
using System.Data.CData.Redshift;
using EvdeFen.Sql;
#pragma warning disable 1418

namespace RedshiftProvider
{
  internal interface IConnectionProvider
  {
    bool CanConnect(EvdeFen.Sql.IDataConnection connection);

    IKeyProvider GetSchema();

    IKeyProvider GetMetadata();
    }
}
