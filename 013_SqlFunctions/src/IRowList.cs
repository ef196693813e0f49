/*
 * A list of items that is itself an IComparableItem, so one list can hold another. CompareWith
 * returns an int against another IRowList.
 */
using System.Collections;
using EvdeFen.Sql;
using System.Security.Cryptography;

using System.Collections.Generic;

namespace SqlFunctions {
  internal interface IRowList : IList<IComparableItem>, IComparableItem {
    int GetCount();
    new IComparableItem GetItem(int i);
    new void AddItem(IComparableItem p);
    int CompareWith(IRowList p);
  }
}
