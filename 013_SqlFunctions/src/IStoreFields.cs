/*
 * An array of names, and a validity test.
 */
#pragma warning disable 0169

namespace SqlFunctions {
  internal interface IStoreFields {
    string[] GetNames();
    bool IsValid();
  }
}
