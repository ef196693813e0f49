/*
 * Combines ITreeNode and IComparableItem, and adds pseudo and deferred-value tests.
 */
using EvdeFen.Sql;


namespace SqlFunctions {
  internal interface ISegment : ITreeNode, IComparableItem {
    bool IsPseudo();   
 
    bool HasDeferredValue();    
  }
}
