/*
 * A single WriteLine that takes one string.
 */
using System;



namespace SqlFunctions {
  internal interface IResetable {
    void WriteLine(String sql);
  }
}
