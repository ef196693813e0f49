/*
 * Holds a key-value separator defaulting to an equals sign, plus a pair delimiter field.
 */
namespace SqlFunctions
{
  internal class PairFormatter
  {
    private string keyValueSeparator = "=";
    private string pairDelimiter = "";

    internal PairFormatter()
    {
    }
  }
}
