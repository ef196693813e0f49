/*
 * Returns the first configured custom comparison operator that equals the token from
 * LookaheadToken2, or null when nothing matches or no operators are configured.
 */
namespace SqlFunctions
{

internal class CustomCompareDialect
  : EvdeFen.Sql.Dialect
{
  public override string GetCustomCompareOp(EvdeFen.Sql.SqlTokenizer tokenizer)
  {
    string[] operators = ProviderSetup.OptionBuilder.GetConfigAsStringArray(EvdeFen.Sql.DbOptions.SQLDialectCustomCompareOp);
    if (operators != null)
    {
      EvdeFen.Sql.SqlToken token = tokenizer.LookaheadToken2();
      foreach (string op in operators) {
        if (token.Equals(op)) {
          return op;
        }
      }
    }
    return null;
  }
}
}
