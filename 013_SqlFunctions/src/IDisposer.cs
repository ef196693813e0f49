/*
 * A single Dispose2 method with no arguments and no result.
 */
namespace SqlFunctions {
  internal interface IDisposer {
    void Dispose2();
  }
}
