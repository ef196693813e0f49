/*
 * Lists keys, looks up a value, and sets a value by name.
 */
using System;

using EvdeFen.Sql;

namespace SqlFunctions {
  internal interface IStringMap {
    string[] GetKeys();
    string LookupValue(string toolUrl);
    void SetValue(String UrlName, String Value);
  }
}
