/*
 * Holds an argument's two bindings, a column description and a SQL value, set once at construction
 * and returned unchanged by the getters.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
internal class FunctionArgument : IFunctionArg {
  private ColumnInfo dynamicBinding;
  private SqlValue staticBinding;
  public FunctionArgument(ColumnInfo column, SqlValue value) {
    dynamicBinding = column;
    staticBinding = value;
  }
  public ColumnInfo GetDynamicBinding() {
    ColumnInfo binding = dynamicBinding;
    return binding;
  }
  public SqlValue GetStaticBinding() {
    SqlValue binding = staticBinding;
    return binding;
  }
}
}
