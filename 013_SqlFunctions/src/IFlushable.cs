/*
 * A single Flush method that takes nothing and returns nothing.
 */
namespace SqlFunctions {
  internal interface IFlushable {
    void Flush();
  }
}
