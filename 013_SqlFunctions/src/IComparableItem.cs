/*
 * An item that holds a raw value and a tag, reports emptiness, ordinal and data type, and returns
 * an int comparison against another item.
 */
using EvdeFen.Sql;

using System.Security.Cryptography;

namespace SqlFunctions {
  internal interface IComparableItem {
    object GetItem();
    void SetRawValue(object inObject); 
    bool IsEmpty(); 
    void SetTag(object outObject);
    int CompareValue(IComparableItem p);
    int GetDataType2();
    int GetOrdinal(); 
  }
}
