/*
 * Extends ISegment with row accumulation by operation and negation, a root collection, and root
 * and leaf tests.
 */
using EvdeFen.Sql;


namespace SqlFunctions {
  internal interface IJoinNode : ISegment {
    void Accumulate(IRowCollection itr, int operation, bool negate);
    IRowCollection GetRoot();
    bool IsRoot();
    bool IsLeaf();
  }
}
