/*
 * A list of IComparableItem that adds item access, insertion at the front, depth, an instance id,
 * a hash, appending another collection, and cloning into a new IRowCollection.
 */
using System.Collections;

using EvdeFen.Sql;
using System.Collections.Generic;

namespace SqlFunctions {
  internal interface IRowCollection : IList<IComparableItem> {
    new void AddItem(IComparableItem node);
    void InsertFirst(IComparableItem node); 
    new IComparableItem GetItem(int index);
    int GetCount();
    new int GetDepth();
    int GetInstanceId();
    new int ComputeHash();
    void AppendAll(IRowCollection other);
    new IRowCollection Clone();
  }
}
