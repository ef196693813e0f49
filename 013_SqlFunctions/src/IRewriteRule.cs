/*
 * Rewrites one SQLQuery into an array of them, given a ConnectionBase.
 */
using EvdeFen.Sql;


namespace SqlFunctions {
  internal interface IRewriteRule {
    SQLQuery[] Rewrite(ConnectionBase value, SQLQuery initiator); 
  }
}
