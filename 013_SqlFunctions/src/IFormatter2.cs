/*
 * Formats a ResultRow with names into a string, and has a plain text getter.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions {
  internal interface IFormatter2 {
    string Format(ResultRow node, String[] names);
    string GetText();
  }
}
