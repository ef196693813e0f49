/*
 * Tests a FileHandle against an optional format string.
 */
using System;

using EvdeFen.Sql;

namespace SqlFunctions {
  internal interface IPredicateMatcher {
    bool Matches(FileHandle file, String optionalFormat);
  }
}
