/*
 * Declares a source whose NextToken call returns a ConnectionSession.
 */
#pragma warning disable 1418

using EvdeFen.Sql;
using RedshiftProvider;

using System.Data.CData.Redshift;

namespace RedshiftProvider
{
  internal interface ITokenSource
  {
    ConnectionSession NextToken();
  }
}
