/*
 * A parse failure tagged mirorel:break, thrown when a continue statement runs.
 */
namespace SqlFunctions {
  internal sealed class BreakException : ParseFailure {

    public BreakException(ScriptNode p) : base("mirorel:break", "mirorel:break can only be used within a loop or call.", p) {

    }

  }
}
