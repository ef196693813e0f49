/*
 * Accepts an array of ResultRow. IRowSelector.Query takes an IRowAcceptor as its last argument.
 */
#pragma warning disable 0169
namespace SqlFunctions {
  internal interface IRowAcceptor {
    void Accept(ResultRow[] values);
  }
}
