/*
 * GetLength takes no arguments and returns a long.
 */
#pragma warning disable 0169

namespace SqlFunctions {
  internal interface ILengthProvider {
    long GetLength();
  }
}
