/*
 * Result set for statements whose formula columns are computed on the client. It binds columns by
 * position instead of by name. It passes true for useAliases to ResultSetWrapper.
 */
namespace SqlFunctions
{
  internal sealed class FormulaResultSet : ResultSetWrapper
  {
    public FormulaResultSet(EvdeFen.Sql.IResultSet innerResult, EvdeFen.Sql.SqlStatement statement, ConnectionBase connection) : base(innerResult, statement, (IConnectionExt) connection, true)
    {}

    protected internal override void BuildColumnBindings()
    {
      EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns = this.statement.GetColumns();
      this.columnBindings = new ResultSetWrapper.ColumnBinding[columns.Size()];
      int i = 0;
      int num = columns.Size();
      while (i < num)
      {
        EvdeFen.Sql.SqlColumn c = columns.Get(i);
        // Formula columns that are not server-side functions get ordinal -1, which sends
        // ResultSetWrapper.ReadValue to its local formula evaluation. Every other column reads the
        // inner result at the same position i as in the select list.
        if (c is EvdeFen.Sql.SqlFormulaColumn && !JsonStatement.FunctionResolver.IsServerSideFunction((string) null, (EvdeFen.Sql.SqlFormulaColumn) c))
          this.columnBindings[i] = new ResultSetWrapper.ColumnBinding(-1, c.GetColumnName());
        else
          this.columnBindings[i] = new ResultSetWrapper.ColumnBinding(i, c.GetColumnName());
        ++i;
      }
    }
  }
}
