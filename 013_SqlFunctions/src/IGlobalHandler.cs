/*
 * A single Handle method that takes a ConnectionHolder.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
  internal interface IGlobalHandler {
    void Handle(ConnectionHolder node);
  }
}
