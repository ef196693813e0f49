/*
 * An object value with a getter and a setter.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
  internal interface IState {
    object GetValue();
    void SetValue(object next);
  }
}
