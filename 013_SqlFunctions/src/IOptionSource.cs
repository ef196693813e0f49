/*
 * Releases a temp file, reads a string manifest, a signer thumbprint and a verified profile, and
 * lists entry names.
 */
using System;

using EvdeFen.Sql;

namespace SqlFunctions {
  internal interface IOptionSource {
    void ReleaseTempFile();
    TypedHashtable<String, String> GetManifest();
    String GetSignerThumbprint(bool isCrud);
    String ReadVerifiedProfile(String catalog, bool isCrud);
    ItemList<string> GetEntryNames();
  }
}
