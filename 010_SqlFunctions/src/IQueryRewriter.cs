/*
 * Rewrites one SQLQuery into an array of queries for a connection.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal interface IQueryRewriter
    {
        SQLQuery[] Rewrite(DataConnection connection, SQLQuery query);
    }
}
