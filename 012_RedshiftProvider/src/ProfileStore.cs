/*
 * Declares a store that exposes properties as an AliasDictionary, a key list, full text and single
 * values, and can be cleared. Both text reads take an includeDefaults flag.
 */
using EvdeFen.Sql;

using System.Data.CData.Redshift;

using System.Management;
#pragma warning disable 1418, 618

namespace RedshiftProvider {
  internal interface ProfileStore {
    AliasDictionary<string,string> GetProperties();

    ItemList<string> GetKeys();

    string GetText(bool includeDefaults);

    string GetValue(string name,bool includeDefaults);

    void Clear();
  }
}
