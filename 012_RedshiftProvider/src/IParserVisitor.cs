/*
 * Declares a visitor that receives a SqlParser through Visit and completes with Finish.
 */
#pragma warning disable 1418

using EvdeFen.Sql;
using RedshiftProvider;

using System.Data.CData.Redshift;

namespace RedshiftProvider
{
  internal interface IParserVisitor
  {
    void Visit(EvdeFen.Sql.SqlParser parser);

    void Finish();
  }
}
