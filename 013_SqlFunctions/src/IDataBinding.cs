/*
 * A keyword name, execution against a RequestContext, and serialization into a CodeBuilder.
 */
using System;

using EvdeFen.Sql;

namespace SqlFunctions {
  internal interface IDataBinding {
    String GetKeywordName();
    void Execute2(RequestContext t);
    void Serialize(CodeBuilder specificArguments);
  }
}
