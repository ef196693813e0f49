/*
 * Runs a parsed query and returns ResultRow items; it also supports Reset and being enabled or
 * disabled.
 */
namespace MongoDbProvider;

using System.Data.CData.MongoDB;
using EvdeFen.Sql;

internal interface IQueryRunner
{
    void ExecuteQuery(SqlParser parser3);

    void Reset();

    void SetEnabled(bool bChain);

    ItemList<ResultRow> GetItems();
}
