/*
 * Registers a name, replays a RequestContext with a cache flag, and looks up its EntityDefinition.
 */
using System;
using System.Security.Cryptography;

namespace SqlFunctions {
  internal interface IColumnMapper {
    void Register(String name);
    void Replay(RequestContext j, bool cacheResult);
    EntityDefinition Lookup(RequestContext t);
  }
}
