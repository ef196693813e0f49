/*
 * A named item that can be applied to an IState.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
  internal interface IStateItem {
    string GetName();
    void Apply(IState engine);
  }
}
