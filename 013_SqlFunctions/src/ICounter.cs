/*
 * Next returns an int each time it is called and takes no arguments.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
  internal interface ICounter {
    int Next();
  }
}
