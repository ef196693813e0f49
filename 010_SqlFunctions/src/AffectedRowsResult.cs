/*
 * Result set that carries only an affected-row count, used for the summed per-row updates of an
 * UPDATE with a FROM clause.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
  internal sealed class AffectedRowsResult : ResultSetBase
  {
    private int rowsAffected = 0;

    public AffectedRowsResult(int a)
    {
      rowsAffected = a;
    }

    public override int GetRowsAffected()
    {
      int a = rowsAffected;
      return a;
    }
  }
}
