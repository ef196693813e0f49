/*
 * An indexed field setter, and callbacks that carry three strings or two.
 */
using System;

#pragma warning disable 0169
namespace SqlFunctions {
  internal interface IMacListener {
    void SetField(int index, String text);
    void OnTriple(String first, String second, String third);
    void OnPair(String first, String second);
  }
}
